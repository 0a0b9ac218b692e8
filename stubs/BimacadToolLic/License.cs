// Stand-in for the licence library (not the real one): it always refuses. No key, file, setting
// or date makes a licence valid.
using System;
using System.Collections.Generic;
using System.IO;

namespace BimacadToolLic
{
    public class License
    {
        private readonly List<string> messages = new List<string>();

        public License(string product, string keyPath, string userName)
        {
            messages.Add(File.Exists(keyPath) ? "Key not valid for " + product + "." : "Key file not found.");
        }

        public bool IsLicensed { get { return false; } }
        public DateTime LicenseDate { get { return DateTime.MinValue; } }
        public IEnumerable<string> ExceptionMessages { get { return messages; } }
    }
}
