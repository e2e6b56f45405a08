// Stand-in for the framework's application data folders.
using System;
using System.IO;

namespace MLFrameWork
{
    public static class ApplicationDataManager
    {
        public static string RootPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDomain.CurrentDomain.FriendlyName);

        public static string LogFileDir { get; set; } = "logs";

        public static string LogFileName { get; set; } = AppDomain.CurrentDomain.FriendlyName + ".log";

        public static string MaintenanceDir { get; set; }

        public static string SimulationFileDir { get; set; }

        public static string DeviceIPAddress { get; set; }

        public static string GetLayoutsFilePath(string ipAddress, string fileName = "")
        {
            return Path.Combine(RootPath, ipAddress ?? "", "layouts", fileName);
        }

        public static void EnsureDirectoryStructure(string ipAddress, bool logs, bool maintenance, bool simulation, bool layouts)
        {
            if (logs)
                Directory.CreateDirectory(Path.Combine(RootPath, LogFileDir));
            if (maintenance)
                Directory.CreateDirectory(Path.Combine(RootPath, MaintenanceDir));
            if (simulation)
                Directory.CreateDirectory(Path.Combine(RootPath, SimulationFileDir));
            if (layouts)
                Directory.CreateDirectory(GetLayoutsFilePath(ipAddress));
        }
    }
}
