/*
 * Decides whether a driver name refers to one of a fixed set of Obrefen printer models, by
 * searching the name for any listed model string. The search result comes back through an out
 * flag, and the returned GPResult only says whether the check itself ran.
 */
using System;
using MIREVO;

namespace MIREVO
{
    class GPObrefenUtility
{
        /// <summary>
        /// List of all Obrefen Printers
        /// </summary>
        static private string[] strArrObrefenInclusionPrinters =
                  {
                "ColorQube 8570N PS", "ColorQube 8570DN PS", "ColorQube 8570DT PS", "ColorQube 8570DX PS",
                "ColorQube 8700XF PCL6", "ColorQube 8700XF PS", "ColorQube 8700S PCL6", "ColorQube 8700S PS",
                "ColorQube 8700X PCL6", "ColorQube 8700X PS", "ColorQube 8870 PS", "ColorQube 8860 PS", 
                "ColorQube 8900X PCL6", "ColorQube 8900X PS",

                "Phaser 8400N PS", "Phaser 8400DP PS", "Phaser 8400DX PS","Phaser 8500N PS","Phaser 8500DN PS",
                "Phaser 8550DP PS","Phaser 8550DT PS","Phaser 8550DX PS","Workcentre C2424 PS",
                "Phaser 8560MFP PS", "Phaser 8560N PS", "Phaser 8560DN PS", "Phaser 8560DT PS", "Phaser 8560DX PS",
                "Phaser 8860 PS",

                "ColorQube 9201", "ColorQube 9202", "ColorQube 9203", "ColorQube 9301", "ColorQube 9302", "ColorQube 9303",
                "Phaser 8400B", "Phaser 8400N", "Phaser 8400DP", "Phaser 8400DX", "Phaser 8400",
                "Phaser 8500N", "Phaser 8500DN", "Phaser 8500",
                "Phaser 8550DP", "Phaser 8550DT", "Phaser 8550DX", "Phaser 8550",
                "Workcentre C2424", 
                "Phaser 8560MFP", "Phaser 8560N", "Phaser 8560DN", "Phaser 8560DT", "Phaser 8560DX", "Phaser 8560",
                "Phaser 8570N", "Phaser 8570DN", "Phaser 8570DT", "Phaser 8570",
                "Phaser 8860DN", "Phaser 8860MFP", "Phaser 8860",
                "ColorQube 8570DN", "ColorQube 8570DT", "ColorQube 8570DX", "ColorQube 8570N",
                "ColorQube 8570", "ColorQube 8700XF", "ColorQube 8700S", "ColorQube 8700X",
                "ColorQube 8870DN", "ColorQube 8870DT", "ColorQube 8870N", "ColorQube 8870", "ColorQube 8860DN", "ColorQube 8860MFP",
                "ColorQube 8860", "ColorQube 8900X", "ColorQube 8900", "ColorQube 8880", "ColorQube 8580"
                  };

/// <summary>
/// A caller must read bSupported for the answer. The result stays S_OK whether or not a match is
/// found.
/// </summary>
public static GPResult IsThisObrefenDriver(string strDriverName, out bool bSupported)
{
    GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
    bSupported = false;
    try
    {
        for (int nPrinterCount = 0; nPrinterCount < strArrObrefenInclusionPrinters.Length; nPrinterCount++)
        {
            // The match ignores case and allows extra text around it. For example, "phaser 8560dn
            // ps class driver" contains "Phaser 8560DN PS", so the loop stops there with
            // bSupported true.
            if (strDriverName.IndexOf(strArrObrefenInclusionPrinters[nPrinterCount], StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                bSupported = true;
                break;
            }
        }

    }
    catch (Exception e)
    {
        // ErrorCode is set before ErrorMessage because that setter logs through the exception path
        // only when the code is already E_EXCEPTION. A null driver name ends up here with
        // bSupported left false.
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "IsThisObrefenDriver(...):- " + e.ToString();
    }

    return gpResult;
}
    }
}
