namespace ZalriDor.MorphInstallClass
{
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using System.Reflection;
    using Microsoft.Win32;

    [RunInstaller(true)]
    public class MorphDriverInstallerClass : Installer
    {
        private System.ComponentModel.Container components = null;
        private string _appFile = "MorphVOXPro.exe";

        public MorphDriverInstallerClass() 
            : base()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose( disposing );
        }

        public override void Install(IDictionary savedState)
        {
            EventLog appLog = new EventLog("SB Install");
            appLog.Source = "ZalriDor";
            EventLogTraceListener listener = new EventLogTraceListener(appLog);

            Debug.Listeners.Add(listener);
            base.Install(savedState);
            try
            {
                string targetDir = Context.Parameters["assemblypath"];
                targetDir = targetDir.Substring(0, targetDir.LastIndexOf("\\"));

                if (targetDir.Length == 0)
                {
                    targetDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                }

                string driverPath = System.IO.Path.Combine(targetDir, "Drivers");
                    driverPath = System.IO.Path.Combine(driverPath, "SBDriverInstaller.exe");

                ProcessStartInfo info = new ProcessStartInfo(driverPath);
                info.UseShellExecute = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.CreateNoWindow = true;
                info.Verb = "runas";
                info.Arguments = "i";

                Process process = Process.Start(info);
                process.WaitForExit();

                int exitCode = process.ExitCode;
                process.Close();
                if ((1 != exitCode) && (exitCode != 0))
                {
                    MessageBox.Show("Error: "+exitCode, "Driver Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    RegistryKey root = Registry.LocalMachine;
                    if (root != null)
                    {
                        RegistryKey installInfo = root.OpenSubKey(@"SOFTWARE\ZalriDor\InstallInfo", true);
                        if (installInfo != null)
                        {
                            int usageCnt = 1;

                            object o = installInfo.GetValue("AudioDriverRefCnt");
                            if ((o != null) && SharingDriver())
                            {
                                usageCnt = (int)o;
                                usageCnt++;
                            }
                            installInfo.SetValue("AudioDriverRefCnt", usageCnt);
                            installInfo.Close();
                        }
                    }
                }

                try
                {
                    string setDefVal = Context.Parameters["SetDefaultDevice"];
                    if(setDefVal.Length > 0)
                    {
                        int.Parse(setDefVal);
                    }
                }
                catch 
                { 
                }

                bool bRunApp = false;
                try
                {
                    string runApp = Context.Parameters["InstallLaunch"];
                    if (runApp.Length > 0)
                    {
                        bRunApp = (0 != int.Parse(runApp));
                    }
                }
                catch
                {
                }

                if (bRunApp)
                {
                    using (Process.Start(System.IO.Path.Combine(targetDir, _appFile)))
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InstallException(ex.Message, ex);
            }
            finally
            {
                Debug.Listeners.Remove(listener);
                listener.Dispose();
            }
        }

        private bool SharingDriver()
        {
            bool bSharing = false;
            string[] newUpgradeCodes = { "16DA5C9B2B6D4B7E9CC0D4770EDDA226", "036808B1A8D4B284D9E1FE45F2E725EE", "B9C5AD61D6B2E7B4C90C4D77E0DD2A62" };

            RegistryKey hklm = Registry.LocalMachine;
            if (hklm != null)
            {
                foreach (string upgradeCode in newUpgradeCodes)
                {
                    RegistryKey root = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes", true);
                    if (root != null)
                    {
                        RegistryKey key = root.OpenSubKey(upgradeCode);
                        root.Close();
                        if (key != null)
                        {
                            key.Close();
                            bSharing = true;
                            break;
                        }
                    }
                }
            }

            return bSharing;
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
