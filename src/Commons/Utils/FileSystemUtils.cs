using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// File lookups used by the providers.
    /// </summary>
    public static class FileSystemUtils
    {
        [DllImport("msi.dll")]
        private static extern int MsiGetFileVersion(string filePath, StringBuilder version, ref int versionLength, StringBuilder language, IntPtr languageLength);

        /// <summary>
        /// The file's version as Windows Installer reads it, or "" when it reports none.
        /// </summary>
        public static string MsiGetFileVersion(string path)
        {
            int versionLength = 64;
            var version = new StringBuilder(versionLength);
            return MsiGetFileVersion(path, version, ref versionLength, null, IntPtr.Zero) == 0 ? version.ToString() : string.Empty;
        }

        /// <summary>
        /// The file's last write time, or defaultValue when the file is absent.
        /// </summary>
        public static T GetLastWriteTime<T>(string path, T defaultValue)
        {
            return File.Exists(path) ? (T)(object)File.GetLastWriteTime(path) : defaultValue;
        }
    }
}
