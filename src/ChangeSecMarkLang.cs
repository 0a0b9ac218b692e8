/*
 * Looks up interface text in an INI language file and appends timestamped lines to a daily log
 * file beside the assembly. ReadINI builds an INIManager for the given path and asks it for one
 * key. When nothing comes back, it returns the key text itself, so callers pass the default
 * wording as the key. Every WriteLog overload formats one line and hands it to CreateLogFile,
 * which serialises appends through one shared lock object.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace MireVo
{

    [Transaction(TransactionMode.Manual)]
    public class Lang : IExternalCommand
    {
        /// <summary>
        /// Performs no work and returns Succeeded straight away.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            return Result.Succeeded;
        }
        /// <summary>
        /// The INI file is read afresh on each call. Example: ReadINI(path, "Dialog", "Warning!")
        /// returns the text stored under that key, or the string "Warning!" itself when the section
        /// or key is missing or its value is empty.
        /// </summary>
        public static string ReadINI(string iniPath, string section, string key)
        {
            INIManager manager = new INIManager(iniPath);
            string value = manager.GetPrivateString(section, key);
            if (value == "") value = key; //если ключ не найден
            return value;
        }

        public class INIManager
        {
            //“Максимальный” размер буфера для хранения INI строки 
            private const int SIZE = 1024;

            /// <summary>
            /// With a null default, a missing key yields an empty string, and a value longer than
            /// the buffer is cut to fit it.
            /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Unicode)]
            private static extern int GetPrivateString(string section,
            string key, string def, System.Text.StringBuilder buffer,
            int size, string path);

            [DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileString", CharSet = CharSet.Unicode)]
            private static extern int WritePrivateString(string section,
            string key, string str, string path);

            /// <summary>
            /// INI file path passed to every read and write; the Path property can replace it
            /// later.
            /// </summary>
            private string path = null;

            public INIManager(string aPath)
            {
                path = aPath;
            }

            public string GetPrivateString(string aSection, string aKey)
            {
                // Объявляем переменную StringBuilder с необходимым размером буфера
                // для получения INI строки из файла 
                System.Text.StringBuilder buffer = new System.Text.StringBuilder(SIZE);
                // Получить INI строку
                GetPrivateString(aSection, aKey, null, buffer, SIZE, path);
                // Возвращаем полученную строку в виде стандартного string
                return buffer.ToString();
            }

            /// <summary>
            /// The Win32 result is discarded, so a failed write is not reported to the caller.
            /// </summary>
            public void WritePrivateString(string aSection, string aKey, string aValue)
            {
                WritePrivateString(aSection, aKey, aValue, path);
            }

            public string Path { get { return path; } set { path = value; } }

        }
    }

    public class Log
    {
        private static object sync = new object();
        /// <summary>
        /// Names the declaring type and method from the exception's TargetSite. Any failure while
        /// formatting or writing is swallowed, including a null TargetSite, so nothing is thrown
        /// back to the caller.
        /// </summary>
        public static void WriteLog(Exception ex)
        {
            try
            {
                string text = string.Format("{0:dd.MM.yyy HH:mm:ss.fff} [{1}.{2}()] {3}\r\n", DateTime.Now, ex.TargetSite.DeclaringType, ex.TargetSite.Name, ex.Message);
                CreateLogFile(text);
            }
            catch
            {
            }
        }
        public static void WriteLog(Exception ex, string additionalInfo)
        {
            try
            {
                string text = string.Format("{0:dd.MM.yyy HH:mm:ss.fff} [{1}.{2}()] {3} Add Info: {4}\r\n", DateTime.Now, ex.TargetSite.DeclaringType, ex.TargetSite.Name, ex.Message, additionalInfo);
                CreateLogFile(text);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Unlike the other overloads, a failure here is itself logged through WriteLog(Exception),
        /// which swallows its own errors.
        /// </summary>
        public static void WriteLog(Command.Diagnostic diag)
        {
            try
            {
                string text = string.Format("{0:dd.MM.yyy HH:mm:ss.fff} [{1}] {2} {3} {4} {5}\r\n", DateTime.Now, "Diagnostic class result", diag.diagnosticStatus, diag.code, diag.shortMessage, diag.longMessage);
                CreateLogFile(text);
            }
            catch (Exception ex)
            {
                WriteLog(ex);
            }
        }
        public static void WriteLog(string msg)
        {
            try
            {
                string text = string.Format("{0:dd.MM.yyy HH:mm:ss.fff} [{1}] {2}\r\n", DateTime.Now, "Message without exception", msg);
                CreateLogFile(text);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The Log folder sits next to the executing assembly, and the file name joins the app
        /// domain's friendly name with today's date, giving one file per domain per day. Directory
        /// and file errors propagate to the WriteLog caller, which catches them.
        /// </summary>
        public static void CreateLogFile(string errText)
        {
            string logPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Log";

            if (!Directory.Exists(logPath))
                Directory.CreateDirectory(logPath);

            string filePath = Path.Combine(logPath, string.Format("{0}_{1:dd.MM.yyy}.log", AppDomain.CurrentDomain.FriendlyName, DateTime.Now));

            lock (sync)
            {
                // AppendAllText creates the file when it is missing, and the lock keeps concurrent
                // appends within this process from interleaving.
                File.AppendAllText(filePath, errText, System.Text.Encoding.GetEncoding(1251));
            }

        }
    }
}
