// Stand-in for the application that Install starts with InstallLaunch=1: the installed product itself, which is not rebuilt here.
using System;
using System.IO;

class InstalledApp
{
    static void Main()
    {
        string line = "Application started " + DateTime.Now;
        Console.WriteLine(line);
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstalledApp.log"), line + Environment.NewLine);
    }
}
