using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace TelneVo.Tests
{
    static class TestRunSetup
    {
        /// <summary>
        /// UserConfigs reads its file once per run, whichever test comes first: the run gets a file
        /// of its own, starting from the defaults.
        /// </summary>
        [ModuleInitializer]
        internal static void UseOwnUserConfig()
        {
            var path = Path.Combine(Path.GetTempPath(), "telnevo-mainform-tests.usercfg");
            File.Delete(path);
            Environment.SetEnvironmentVariable("TELNEVO_USER_CONFIG", path);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Declared here: net48 does not have it, the compiler only needs its name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
