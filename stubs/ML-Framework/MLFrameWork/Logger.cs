// Stand-in for the framework's logger: appends entries to the log file and rolls it over.
using System;
using System.IO;

namespace MLFrameWork
{
    public static class Logger
    {
        private static readonly object sync = new object();

        public static bool EnableBackups { get; set; }

        public static int MaxBackups { get; set; }

        // Size in kilobytes above which the log file is rolled over.
        public static int MaxSize { get; set; }

        public static void Exception(Exception exception)
        {
            Write("EXCEPTION", exception.ToString());
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Log(Exception exception, string ipAddress = null)
        {
            Write("ERROR", ipAddress == null ? exception.ToString() : ipAddress + ": " + exception);
        }

        private static void Write(string level, string text)
        {
            string path = Path.Combine(ApplicationDataManager.RootPath, ApplicationDataManager.LogFileDir, ApplicationDataManager.LogFileName);
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                if (EnableBackups && MaxBackups > 0 && File.Exists(path) && new FileInfo(path).Length > MaxSize * 1024L)
                {
                    for (int i = MaxBackups - 1; i > 0; i--)
                    {
                        if (File.Exists(path + "." + i))
                            File.Move(path + "." + i, path + "." + (i + 1), true);
                    }
                    File.Move(path, path + ".1", true);
                }
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + text + Environment.NewLine);
            }
        }
    }
}
