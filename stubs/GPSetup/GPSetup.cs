/*
 * Stand-in for what the product's installer and the printer service would have made on a
 * machine, so that the programs find it under Mono: the HKLM\Software\ZalviDor key that marks
 * the product as installed, the Azara keys of the user and of LocalSystem, the data folder with
 * its Logs folder, the user's TPDC printer list (TPDC.XML beside this program) named by the
 * user key's default value, and the TPIL values: the defaults for new printers and, for each
 * listed printer that has none yet, its record (capabilities from the list, no override).
 * It writes no licence data. Run it before a program or the tests: mono bin/GPSetup.exe
 * This file is not part of the product.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using MIREVO;
using SolviTec;

namespace GPSetup
{
    public static class Installer
    {
        public static int Main(string[] args)
        {
            string strUserSID, strGPFolder;
            SysInfo.GetProcessUserSID(out strUserSID);
            Registry.LocalMachine.CreateSubKey(@"Software\ZalviDor\Azara\Users\S-1-5-18").Close();
            GPInfo.GetGPFolder(out strGPFolder);
            Directory.CreateDirectory(Path.Combine(strGPFolder, "Logs"));

            string strTPDCFolder = Path.Combine(strGPFolder, "Users", strUserSID);
            Directory.CreateDirectory(strTPDCFolder);
            string strTPDCPath = Path.Combine(strTPDCFolder, "TPDC.XML");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TPDC.XML"), strTPDCPath, true);

            using (RegistryKey userKey = Registry.LocalMachine.CreateSubKey(@"Software\ZalviDor\Azara\Users\" + strUserSID))
            using (RegistryKey tpilKey = userKey.CreateSubKey("TPIL"))
            {
                userKey.SetValue(string.Empty, strTPDCPath);

                INTEROP_TPILDEFAULTS tpilDefaults = new INTEROP_TPILDEFAULTS();
                tpilDefaults.Version = 2;
                tpilDefaults.DefForNewPrinter.DefPrintCost.SheetCost = 0.02;
                tpilDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost = 0.08;
                tpilDefaults.DefForNewPrinter.DefPrintCost.BWInkCost = 0.03;
                tpilDefaults.CurrencyID = "USD";
                tpilDefaults.CurrencySymbol = "$";
                byte[] byData;
                GPMarshalHelper.StructureToByteArray(tpilDefaults, out byData);
                tpilKey.SetValue(string.Empty, byData, RegistryValueKind.Binary);
            }

            XmlDocument tpdc = new XmlDocument();
            tpdc.Load(strTPDCPath);
            foreach (XmlElement pc in tpdc.GetElementsByTagName("PC"))
            {
                PrinterInfo printerInfo = new PrinterInfo();
                printerInfo.strPUN = pc.GetAttribute("N");
                if (GPResult.E_ELEMENTNOTFOUND == TPILRW.GetPrinterInfo(printerInfo).ErrorCode)
                {
                    printerInfo.bColorCapability = "1" == pc.SelectSingleNode("P[@N='CM']/V").InnerText;
                    printerInfo.bDuplexCapability = "1" == pc.SelectSingleNode("P[@N='DS']/V").InnerText;
                    printerInfo.dSheetCost = 0.02;
                    printerInfo.dColorInkCost = printerInfo.bColorCapability ? 0.08 : 0;
                    printerInfo.dBWInkCost = 0.03;
                    printerInfo.PrinterGUID = Guid.NewGuid();
                    TPILRW.SetPrinterInfo(printerInfo);
                }
            }
            Console.WriteLine("GPSetup: data folder " + strGPFolder + ", user " + strUserSID + ", printers " + strTPDCPath);
            return 0;
        }
    }
}
