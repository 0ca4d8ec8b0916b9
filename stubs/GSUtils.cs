// Stand-in for the host's utility library (not here): only the members GenericIntegration calls.
using System;
using System.IO;
using System.IO.Compression;

namespace Syvetix.GSUtils
{
    public class UserFriendlyException : Exception
    {
        public UserFriendlyException(string message) : base(message)
        { }
    }

    /// <summary>
    /// Appends time-stamped entries to SyvetixCenter.log in the system's temp folder.
    /// </summary>
    public static class Logger
    {
        public static readonly string LogPath = Path.Combine(Path.GetTempPath(), "SyvetixCenter.log");

        public static void WriteToLog(string message)
        {
            WriteToLog(message, null);
        }

        public static void WriteToLog(Exception ex, string message)
        {
            WriteToLog(message, ex);
        }

        public static void WriteToLog(string message, Exception ex)
        {
            File.AppendAllText(LogPath, String.Format("{0:u} {1}{2}{3}", DateTime.Now, message, ex == null ? "" : Environment.NewLine + ex, Environment.NewLine));
        }
    }

    public static class Crypto
    {
        public static byte[] CompressFileToBytes(string path)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
                using (FileStream fs = File.OpenRead(path))
                {
                    fs.CopyTo(gz);
                }
                return ms.ToArray();
            }
        }
    }
}
