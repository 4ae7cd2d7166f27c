/*
 * Runs MorphDriverInstallerClass without an installer host. Main passes the path of the assembly
 * that holds the class. Install builds a new InstallContext and fills its Parameters from that
 * path and the arguments. It then creates the InstallInfo key and calls Install with an empty
 * state dictionary.
 */
namespace ZalriDor.MorphInstallClass
{
    using System.Collections;
    using System.Configuration.Install;
    using System.IO;
    using Microsoft.Win32;

    // Does the installer host's part: the context, the package's InstallInfo key, then Install.
    public class InstallHost
    {
        public static void Main(string[] args)
        {
            string dll = typeof(MorphDriverInstallerClass).Assembly.Location;
            Install(Path.GetDirectoryName(dll) + "\\" + Path.GetFileName(dll), args);
        }

        public static void Install(string assemblyPath, params string[] args)
        {
            MorphDriverInstallerClass installer = new MorphDriverInstallerClass();
            installer.Context = new InstallContext();
            installer.Context.Parameters["assemblypath"] = assemblyPath;
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                // Each argument is read as /name=value: the first character is dropped, so
                // "/InstallLaunch=1" sets InstallLaunch to "1".
                installer.Context.Parameters[arg.Substring(1, eq - 1)] = arg.Substring(eq + 1);
            }

            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZalriDor\InstallInfo").Close();
            installer.Install(new Hashtable());
        }
    }
}
