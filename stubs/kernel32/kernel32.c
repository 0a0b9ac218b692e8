/* Stand-in for the two Windows INI functions that Lang.INIManager calls (not Windows' kernel32):
 * GetPrivateProfileStringW and WritePrivateProfileStringW over UTF-16 strings. A path's
 * backslashes are read as slashes; a file that starts with the UTF-16LE BOM is read as UTF-16LE,
 * any other as UTF-8. As on Windows, a missing file, section or key gives the default, and a null
 * default gives "". Sections and keys match without regard to ASCII case. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

typedef uint16_t wc;

static size_t wlen(const wc *s) { size_t n = 0; while (s && s[n]) n++; return n; }
static wc lower(wc c) { return (c >= 'A' && c <= 'Z') ? c + 32 : c; }

static int weq(const wc *a, size_t an, const wc *b, size_t bn)
{
    if (an != bn) return 0;
    for (size_t i = 0; i < an; i++) if (lower(a[i]) != lower(b[i])) return 0;
    return 1;
}

/* UTF-16 path to a UTF-8 path with slashes. */
static char *path_of(const wc *p)
{
    size_t n = wlen(p);
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = p[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (p[++i] - 0xDC00); }
        if (c == '\\') c = '/';
        if (c < 0x80) *o++ = c;
        else if (c < 0x800) { *o++ = 0xC0 | (c >> 6); *o++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *o++ = 0xE0 | (c >> 12); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
        else { *o++ = 0xF0 | (c >> 18); *o++ = 0x80 | ((c >> 12) & 0x3F); *o++ = 0x80 | ((c >> 6) & 0x3F); *o++ = 0x80 | (c & 0x3F); }
    }
    *o = 0;
    return out;
}

/* Reads the whole file as UTF-16 text; *utf16 tells which encoding it had. NULL when missing. */
static wc *read_text(const char *path, size_t *len, int *utf16)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END); long n = ftell(f); fseek(f, 0, SEEK_SET);
    unsigned char *b = malloc(n + 2);
    n = (long)fread(b, 1, n, f);
    fclose(f);
    wc *t = malloc((n + 1) * sizeof(wc));
    size_t k = 0;
    *utf16 = n >= 2 && b[0] == 0xFF && b[1] == 0xFE;
    if (*utf16) {
        for (long i = 2; i + 1 < n; i += 2) t[k++] = b[i] | (b[i + 1] << 8);
    } else {
        long i = (n >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) ? 3 : 0;
        while (i < n) {
            uint32_t c = b[i++];
            int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
            if (more) c &= 0x3F >> more;
            while (more-- && i < n) c = (c << 6) | (b[i++] & 0x3F);
            if (c >= 0x10000) { c -= 0x10000; t[k++] = 0xD800 + (c >> 10); t[k++] = 0xDC00 + (c & 0x3FF); }
            else t[k++] = c;
        }
    }
    free(b);
    t[k] = 0;
    *len = k;
    return t;
}

static void trim(const wc **s, const wc **e)
{
    while (*s < *e && (**s == ' ' || **s == '\t')) (*s)++;
    while (*e > *s && ((*e)[-1] == ' ' || (*e)[-1] == '\t' || (*e)[-1] == '\r')) (*e)--;
}

/* Finds the value of key in section: sets *vs and *ve around it and returns 1; *sec_end is where the
 * section's last line ends (or NULL when the section is missing). */
static int find(const wc *t, size_t len, const wc *sec, const wc *key, const wc **vs, const wc **ve, const wc **sec_end)
{
    const wc *p = t, *end = t + len;
    int in = 0;
    *sec_end = NULL;
    while (p < end) {
        const wc *ls = p, *le = p;
        while (le < end && *le != '\n') le++;
        p = le < end ? le + 1 : le;
        const wc *s = ls, *e = le;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const wc *c = s + 1;
            while (c < e && *c != ']') c++;
            const wc *ns = s + 1, *ne = c;
            trim(&ns, &ne);
            in = weq(ns, ne - ns, sec, wlen(sec));
            if (in) *sec_end = p;
            continue;
        }
        if (!in) continue;
        if (s < e) *sec_end = p;
        const wc *eq = s;
        while (eq < e && *eq != '=') eq++;
        if (eq == e) continue;
        const wc *ks = s, *ke = eq;
        trim(&ks, &ke);
        if (!weq(ks, ke - ks, key, wlen(key))) continue;
        *vs = eq + 1; *ve = e;
        trim(vs, ve);
        if (*ve - *vs >= 2 && (**vs == '"' || **vs == '\'') && (*ve)[-1] == **vs) { (*vs)++; (*ve)--; }
        return 1;
    }
    return 0;
}

int GetPrivateProfileStringW(const wc *section, const wc *key, const wc *def, wc *buf, int size, const wc *file)
{
    if (!buf || size <= 0) return 0;
    const wc *vs = def, *ve = def ? def + wlen(def) : def;
    char *path = path_of(file);
    size_t len = 0; int utf16;
    wc *t = read_text(path, &len, &utf16);
    free(path);
    const wc *fs, *fe, *se;
    if (t && section && key && find(t, len, section, key, &fs, &fe, &se)) { vs = fs; ve = fe; }
    int n = 0;
    while (vs && vs < ve && n < size - 1) buf[n++] = *vs++;
    buf[n] = 0;
    free(t);
    return n;
}

static void put(FILE *f, int utf16, const wc *s, size_t n)
{
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (utf16) { fputc(c & 0xFF, f); fputc(c >> 8, f); continue; }
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) fputc(c, f);
        else if (c < 0x800) { fputc(0xC0 | (c >> 6), f); fputc(0x80 | (c & 0x3F), f); }
        else if (c < 0x10000) { fputc(0xE0 | (c >> 12), f); fputc(0x80 | ((c >> 6) & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
        else { fputc(0xF0 | (c >> 18), f); fputc(0x80 | ((c >> 12) & 0x3F), f); fputc(0x80 | ((c >> 6) & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
    }
}

static void put_ascii(FILE *f, int utf16, const char *s)
{
    while (*s) { wc c = (unsigned char)*s++; put(f, utf16, &c, 1); }
}

/* Sets key=value in section, adding the section or key when missing, in the file's own encoding. */
int WritePrivateProfileStringW(const wc *section, const wc *key, const wc *value, const wc *file)
{
    if (!section || !key || !value) return 0;
    char *path = path_of(file);
    size_t len = 0; int utf16 = 0;
    wc *t = read_text(path, &len, &utf16);
    const wc *vs, *ve, *se;
    int found = t && find(t, len, section, key, &vs, &ve, &se);
    FILE *f = fopen(path, "wb");
    free(path);
    if (!f) { free(t); return 0; }
    if (utf16) { fputc(0xFF, f); fputc(0xFE, f); }
    if (found) {
        put(f, utf16, t, vs - t); put(f, utf16, value, wlen(value)); put(f, utf16, ve, t + len - ve);
    } else if (t && se) {
        put(f, utf16, t, se - t);
        if (se > t && se[-1] != '\n') put_ascii(f, utf16, "\r\n");
        put(f, utf16, key, wlen(key)); put_ascii(f, utf16, "="); put(f, utf16, value, wlen(value)); put_ascii(f, utf16, "\r\n");
        put(f, utf16, se, t + len - se);
    } else {
        if (t) { put(f, utf16, t, len); if (len && t[len - 1] != '\n') put_ascii(f, utf16, "\r\n"); }
        put_ascii(f, utf16, "["); put(f, utf16, section, wlen(section)); put_ascii(f, utf16, "]\r\n");
        put(f, utf16, key, wlen(key)); put_ascii(f, utf16, "="); put(f, utf16, value, wlen(value)); put_ascii(f, utf16, "\r\n");
    }
    fclose(f);
    free(t);
    return 1;
}
