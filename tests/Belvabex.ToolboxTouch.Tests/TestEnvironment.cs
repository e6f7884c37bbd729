using System;
using System.IO;
using System.Runtime.CompilerServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Belvabex.ToolboxTouch.Tests
{
    /// <summary>
    /// The tests run as a new install: HOME is a fresh temporary folder, whose Documents folder is the
    /// app's Personal folder (the database, the session cache and the photos go there).
    /// </summary>
    static class TestEnvironment
    {
        public static string Home { get; private set; }

        [ModuleInitializer]
        internal static void UseFreshHome()
        {
            Home = Path.Combine(Path.GetTempPath(), "toolbox-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
        }
    }
}
