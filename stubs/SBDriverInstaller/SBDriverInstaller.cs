// Stand-in for the driver installer that Install runs: the real one installs a virtual audio device driver, a device that is not rebuilt here.
using System;

class SBDriverInstaller
{
    static int Main(string[] args)
    {
        if (args.Length == 1 && args[0] == "i")
        {
            Console.WriteLine("SBDriverInstaller: audio driver installed");
            return 0;
        }
        return 2;
    }
}
