/*
 * Builds the application's folder paths under a fixed root on drive C and makes sure the folders
 * exist. Static field initializers run in textual order, so each path is built from ones already
 * assigned. The static constructor then runs once, before the first use of any member, and creates
 * the missing folders.
 */
using System.IO;

namespace ProtocolCoreModule.Structure
{
    public static class SPMIDirectoryInfo
    {
        /// <summary>
        /// Order matters: moving AppPath above CompanyPath would concatenate a null, which C#
        /// treats as empty, and the result would begin with a bare backslash.
        /// </summary>
        public static string CompanyPath = "C:" + @"\Dorvedex_Landavex";
        public static string AppPath = CompanyPath + @"\" + "VELLELIN-SPMI Analyzer";
        public static string ConfigurationPath = AppPath + @"\" + @"Configuration";
        public static string CurrentSettingsFile = ConfigurationPath + @"\" + "CurrentConfiguration.xml";
        public static string TraceFilePath = AppPath + @"\" + "Trace File";
        public static string ImagePath = AppPath + @"\" + "Image";
        public static string ReportPath = AppPath + @"\" + "Report";
        public static string ErrorPath = AppPath + @"\" + "Error";
        /// <summary>
        /// NetworkBusPath, DeviceConfigPath and TriggerConfigPath end in a backslash, so a file
        /// name can be appended to them directly, while the other paths need a separator added.
        /// NetworkBusPath is also the only readonly path here, and the static constructor does not
        /// create it.
        /// </summary>
        public static readonly string NetworkBusPath = ConfigurationPath + @"\" + @"Network Bus Config\";
        public static string MasterScriptPath = ConfigurationPath + @"\" + "Master Script";
        public static string SlaveScriptPath = ConfigurationPath + @"\" + "Slave Script";
        public static string DeviceConfigPath = ConfigurationPath + @"\" + @"Device Config\";
        public static string TriggerConfigPath = ConfigurationPath + @"\" + @"Trigger\";
        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders. A failure here, such as
        /// no write access, surfaces as a TypeInitializationException on every later access to the
        /// class. Reassigning a public path afterwards creates nothing.
        /// </summary>
        static SPMIDirectoryInfo()
        {
            if (!Directory.Exists(CompanyPath))
            {
                Directory.CreateDirectory(CompanyPath);
            }
            if (!Directory.Exists(AppPath))
            {
                Directory.CreateDirectory(AppPath);
            }
            if (!Directory.Exists(ConfigurationPath))
            {
                Directory.CreateDirectory(ConfigurationPath);
            }
            if (!Directory.Exists(TraceFilePath))
            {
                Directory.CreateDirectory(TraceFilePath);
            }
            if (!Directory.Exists(ImagePath))
            {
                Directory.CreateDirectory(ImagePath);
            }
            if (!Directory.Exists(ReportPath))
            {
                Directory.CreateDirectory(ReportPath);
            }
            if (!Directory.Exists(ErrorPath))
            {
                Directory.CreateDirectory(ErrorPath);
            }
            if (!Directory.Exists(MasterScriptPath))
            {
                Directory.CreateDirectory(MasterScriptPath);
            }
            if (!Directory.Exists(SlaveScriptPath))
            {
                Directory.CreateDirectory(SlaveScriptPath);
            }
            if (!Directory.Exists(DeviceConfigPath))
            {
                Directory.CreateDirectory(DeviceConfigPath);
            }
            if (!Directory.Exists(TriggerConfigPath))
            {
                Directory.CreateDirectory(TriggerConfigPath);
            }
        }
    }
}
