/*
 * Stand-in for what the product's installer (and the printer service) would have made on a
 * machine, so that the programs find it under Mono: the HKLM\Software\ZalviDor key that marks
 * the product as installed, the user's Azara key and the data folder with its Logs folder.
 * It writes no licence data. Run it once before a program or the tests: mono bin/GPSetup.exe
 * This file is not part of the product.
 */
using System;
using System.IO;
using Microsoft.Win32;
using SolviTec;

namespace GPSetup
{
    public static class Installer
    {
        public static int Main(string[] args)
        {
            string strUserSID, strGPFolder;
            SysInfo.GetProcessUserSID(out strUserSID);
            using (RegistryKey usersKey = Registry.LocalMachine.CreateSubKey(@"Software\ZalviDor\Azara\Users\" + strUserSID))
            {
            }
            GPInfo.GetGPFolder(out strGPFolder);
            Directory.CreateDirectory(Path.Combine(strGPFolder, "Logs"));
            Console.WriteLine("GPSetup: data folder " + strGPFolder + ", user " + strUserSID);
            return 0;
        }
    }
}
