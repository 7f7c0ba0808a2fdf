using System;
using System.IO;
using DaldaNex.Helper;
using Xunit;

// The program keeps its state in statics (Global, ConfigManager), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DaldaNex.Tests
{
    /// <summary>
    /// A fresh resource folder and Config.xml for one test, and a logged-in user name.
    /// </summary>
    public static class TestEnv
    {
        public static string NewResourceDir(string user = "13800000001")
        {
            string dir = Path.Combine(Path.GetTempPath(), "dn-tests", Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            Global.ResourceDir = dir;
            ConfigManager.Config = new MyConfig();
            Global.Config = ConfigManager.Config;
            ConfigManager.Config.load_config(dir + "Config.xml");
            ConfigManager.CurrentUserName = user;
            return dir;
        }
    }
}
