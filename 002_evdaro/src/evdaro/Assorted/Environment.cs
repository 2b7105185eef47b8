using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace evdaro.Assorted
{
    /// <summary>
    /// Process-wide helpers: single instance, language, machine fingerprint, clipboard.
    /// </summary>
    public static class Environment
    {
        private static Mutex singleInstanceMutex;

        /// <summary>
        /// True when no other instance of this program runs. Otherwise, with exitIfNot, a message
        /// is shown and the process ends.
        /// </summary>
        public static bool CheckIsSingleInstance(bool exitIfNot)
        {
            string name = "evdaro." + (Assembly.GetEntryAssembly()?.GetName().Name ?? "program");
            singleInstanceMutex = new Mutex(true, name, out bool createdNew);
            if (!createdNew && exitIfNot)
            {
                System.Windows.Forms.MessageBox.Show("The program is already running.");
                System.Environment.Exit(0);
            }
            return createdNew;
        }

        /// <summary>
        /// Sets the culture of the user interface (and of formatting) of this and of new threads,
        /// e.g. "de" or "en-GB". An empty name keeps the system's.
        /// </summary>
        public static void SetLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
                return;
            var culture = CultureInfo.GetCultureInfo(language);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
        }

        /// <summary>
        /// An identifier of this computer, to be sent in for a licence: a hash of machine name,
        /// processor count and operating system, as 32 lower-case hex digits (the form of the
        /// registered list).
        /// </summary>
        public static string GetFingerprint()
        {
            string source = System.Environment.MachineName + "|" + System.Environment.ProcessorCount + "|" + System.Environment.OSVersion.VersionString;
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Assemblies merged by the obfuscator are asked for under their own names: answer with
        /// the loaded assembly of that simple name, if any.
        /// </summary>
        public static Assembly AssemblyResolveForObfuscation(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
        }

        public static void CopyToClipboard(string text)
        {
            try
            {
                System.Windows.Forms.Clipboard.SetText(text ?? "");
            }
            catch (Exception)
            {
                // The clipboard may be held by another program; copying is not essential.
            }
        }

        /// <summary>
        /// The name with every character a file name cannot hold replaced, and the extension
        /// (with its dot) appended: ("a/b", ".xml", '_') gives "a_b.xml".
        /// </summary>
        public static string GetSafeFilename(string name, string extension, char replacement)
        {
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            return new string((name ?? "").Select(c => invalid.Contains(c) ? replacement : c).ToArray()) + extension;
        }

        /// <summary>
        /// The same with '_' for invalid characters, the extension given without its separator:
        /// ("a/b", "xml", '.') gives "a_b.xml".
        /// </summary>
        public static string ToSafeFilename(string name, string extension, char separator)
        {
            return GetSafeFilename(name, separator + extension, '_');
        }
    }
}
