using TelneVo.Cmod;
using TelneVo.Library;
using TelneVo.Resources;
using TelneVo.Resources.Properties;
using TelneVo.User;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace TelneVo.Setup
{
    public sealed class AppData : IDisposable
    {
        /// <summary>
        /// Null until an AppData is constructed; each construction swaps in a fresh, empty log.
        /// </summary>
        public static DataLoadLog DataLoadLog { get; private set; }

        public static UserConfigCollection UserConfigs => User.UserConfigs.Current;

        public static CmodComm CmodComm => CmodComm.Current;

        public static Data.ProgramData ProgramData => Data.ProgramData.Current;

        public static bool IsVSHostExeDetected
        {
            get
            {
                // Computed once and kept in a nullable field, where null means not yet checked.
                if (s_IsVSHostExeDetected == null)
                {
                    s_IsVSHostExeDetected = AppDomain.CurrentDomain.FriendlyName.InsensitivelyContains(".vshost.exe");
                }

                return s_IsVSHostExeDetected.Value;
            }
        }

        public static string ExeFileName
        {
            get
            {
                // A null or empty cached name triggers the computation again.
                if (s_ExeFileName.IsNotMeaningful())
                {
                    s_ExeFileName = AppDomain.CurrentDomain.FriendlyName;

                    // Strips one extension per pass until none is left, also dropping any
                    // directory part. For example "Tool.vshost.exe" becomes "Tool.vshost" and then
                    // "Tool". The next pass changes nothing, so the loop ends.
                    while (s_ExeFileName != Path.GetFileNameWithoutExtension(s_ExeFileName))
                    {
                        s_ExeFileName = Path.GetFileNameWithoutExtension(s_ExeFileName);
                    }
                }

                return s_ExeFileName;
            }
        }

        public static Version ExeFileVersion
        {
            get
            {
                if (s_ExeFileVersion == null)
                {
                    var assembly = Assembly.GetEntryAssembly();
                    // GetEntryAssembly can return null when no managed entry point started the
                    // process; version 0.0 is used then so callers never get null.
                    s_ExeFileVersion = (assembly == null) ? new Version(0, 0) : assembly.GetName().Version;
                }

                return s_ExeFileVersion;
            }
        }

        public static string DisplayName
        {
            get
            {
                // In CMod tool mode the fixed tool title wins over any product name from the
                // program data.
                if (UserConfigs.ExecParams.CmodToolMode)
                {
                    return GetAppTitleCmodTool();
                }

                // Either ProgramData or its Header may be null; then GetAppTitle gets null and
                // falls back to the generic title.
                return (ProgramData != null && ProgramData.Header != null) ? GetAppTitle(ProgramData.Header.MaximProductName) : GetAppTitle(null);
            }
        }

        public static string DisplayFullName
        {
            get
            {
                if (UserConfigs.ExecParams.CmodToolMode)
                {
                    return DisplayName;
                }

                string productName = (ProgramData != null && ProgramData.Header != null) ? ProgramData.Header.MaximProductName : null;
                string productDescription = (ProgramData != null && ProgramData.Header != null) ? ProgramData.Header.ProductDescription : null;

                // Both product name and description must be meaningful to build "<name>
                // <description> EV Kit". If either is missing, the shorter DisplayName is returned
                // instead.
                return (productName.IsNotMeaningful() || productDescription.IsNotMeaningful()) ? DisplayName : MyString.Format("{0} {1} EV Kit", productName, productDescription);
            }
        }

        public static string DisplayVersion
        {
            get
            {
                if (UserConfigs.ExecParams.CmodToolMode)
                {
                    // Tool mode shows only major.minor of the executable, e.g. "2.3" for version
                    // 2.3.1.0.
                    return ExeFileVersion.ToString(2);
                }

                string dataVersion = (ProgramData == null || ProgramData.Header == null) ? null : ProgramData.Header.DataVersion;
                return dataVersion.IsMeaningful() ? dataVersion : ExeFileVersion.ToString();
            }
        }

        public static readonly string[] LegacyDllNames = new string[] { "CMODCOMM32.DLL" };

        public const string StandaloneCmodToolExeName = "MaximCMod";

        public static string Copyright => "Copyright (C) Contoso Inc.";

        public static string LegalNotice
        {
            get
            {
                var sb = new StringBuilder();

                sb.Append(Resources.Properties.Resources.LEGAL_NOTICE);

                return sb.ToString();
            }
        }

        public static string ThirdPartiesCopyright
        {
            get
            {
                var sb = new StringBuilder();

                sb.Append(Resources.Properties.Resources.LINQTOEXCEL_COPYRIGHT);
                sb.Append(Environment.NewLine);
                sb.Append(Resources.Properties.Resources.IRONPYTHON_COPYRIGHT);
                sb.Append(Environment.NewLine);
                sb.Append(Resources.Properties.Resources.FASTCOLOREDTEXTBOX_COPYRIGHT);

                // Font notices are appended only when FontManager reports meaningful text, so no
                // empty line is added for a font without a notice.
                if (FontManager.DefaultPrivateFontCopyright.IsMeaningful())
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(FontManager.DefaultPrivateFontCopyright);
                }

                if (FontManager.MonospacePrivateFontCopyright.IsMeaningful())
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(FontManager.MonospacePrivateFontCopyright);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// False both when no CmodComm instance exists and when it reports no connection.
        /// </summary>
        public static bool IsCmodConnected => CmodComm != null && CmodComm.IsConnected;

        public static string GetAppTitleCmodTool()
        {
            return "Contoso CMod GUI";
        }

        public static string GetAppTitle(string productName)
        {
            // An empty or missing product name gives the generic title; otherwise " EV Kit GUI" is
            // appended to the name.
            return productName.IsNotMeaningful() ? "Contoso EV Kit GUI" : (productName + " EV Kit GUI");
        }

        public AppData(string[] execArgs)
        {
            // The log is created before argument parsing; replacing the static discards entries
            // gathered under an earlier instance.
            DataLoadLog = new DataLoadLog();

            UserConfigs.ExecParams.ParseExecArgs(execArgs);
        }

        /// <summary>
        /// Nothing is released; the static log and caches stay set after disposal.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Null until the first IsVSHostExeDetected read.
        /// </summary>
        private static bool? s_IsVSHostExeDetected = null;

        private static string s_ExeFileName = null;

        private static Version s_ExeFileVersion = null;
    }
}
