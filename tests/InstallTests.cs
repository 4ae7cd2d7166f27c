/*
 * Tests that call InstallHost.Install on a folder and then read AudioDriverRefCnt back from the
 * InstallInfo key. Before every test, the constructor deletes the sharing product's UpgradeCodes
 * key and sets the count to 2. The expected results are a count of 1, a count of 3 when the key
 * exists, and 2 plus an error box on driver failure.
 */
namespace ZalriDor.MorphInstallClass
{
    using System;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using Xunit;

    // One class, so that the tests don't run at once against one registry.
    public class InstallTests
    {
        const string InfoKey = @"SOFTWARE\ZalriDor\InstallInfo";
        const string SharingKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\036808B1A8D4B284D9E1FE45F2E725EE";
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        public InstallTests()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SharingKey, false);
            Registry.LocalMachine.CreateSubKey(InfoKey).SetValue("AudioDriverRefCnt", 2);
        }

        /// <summary>
        /// The folder stands for the assembly's directory, so a failing test can put its own
        /// Drivers folder beside it.
        /// </summary>
        static object Install(string folder, params string[] args)
        {
            InstallHost.Install(folder + "\\MorphInstallClass.dll", args);
            return Registry.LocalMachine.OpenSubKey(InfoKey).GetValue("AudioDriverRefCnt");
        }

        [Fact]
        public void DriverInstallSetsCountToOne()
        {
            Assert.Equal(1, Install(Bin));
        }

        [Fact]
        public void SharingProductAddsOneToCount()
        {
            Registry.LocalMachine.CreateSubKey(SharingKey).Close();
            Assert.Equal(3, Install(Bin));
        }

        [Fact]
        public void FailedDriverInstallShowsBoxAndKeepsCount()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string driver = Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "Drivers")).FullName, "SBDriverInstaller.exe");
            // A script that exits with 3 runs as the driver installer, so the box is expected to
            // read "Error: 3".
            File.WriteAllText(driver, "#!/bin/sh\nexit 3\n");
            Process.Start("chmod", "+x " + driver).WaitForExit();

            string caption = null, text = null;
            // The modal box blocks Install, so this timer reads the box and closes it 200 ms
            // later.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Form box = Application.OpenForms[0];
                caption = box.Text;
                // Mono's message box keeps its text in this field alone.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            };
            timer.Start();
            Assert.Equal(2, Install(dir));
            timer.Dispose();
            File.Delete(driver);
            // With the driver deleted, Install is expected to throw instead of showing a box.
            Assert.Throws<InstallException>(() => Install(dir));
            Directory.Delete(dir, true);
            Assert.Equal("Driver Installation Error", caption);
            Assert.Equal("Error: 3", text);
        }

        [Fact]
        public void InstallLaunchStartsApplication()
        {
            string log = Path.Combine(Bin, "InstalledApp.log");
            File.Delete(log);
            Install(Bin, "/InstallLaunch=1");
            // The application runs as its own process, so the test polls for its log up to 50
            // times at 200 ms each, about ten seconds.
            for (int i = 0; i < 50 && !File.Exists(log); i++)
            {
                Thread.Sleep(200);
            }
            Assert.True(File.Exists(log));
        }
    }
}
