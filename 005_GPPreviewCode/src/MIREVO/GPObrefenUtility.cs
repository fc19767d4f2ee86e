/*
 * Decides whether a printer driver name belongs to a fixed set of supported models by checking
 * whether any entry in a static list appears inside the name. The answer goes out through
 * bSupported, while the returned result reports only whether the check itself threw.
 */
using System;
using MIREVO;

namespace MIREVO
{
    class GPObrefenUtility
    {

        /// <summary>
        /// Matching is a case-insensitive substring search under the current culture that stops at
        /// the first hit. A name with extra text around an entry, in any letter case, still
        /// matches. Because any hit counts, entry order affects only which entry ends the loop, not
        /// the answer.
        /// </summary>
        public static GPResult IsThisObrefenDriver(string strDriverName, out bool bSupported)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            // Set before the loop, so a name with no match, or an exception such as a null name,
            // leaves it false.
            bSupported = false;
            try
            {
                foreach (string strIPrinter in strArrObrefenInclusionPrinters)
                {
                    int nIndex = strDriverName.IndexOf(strIPrinter, StringComparison.CurrentCultureIgnoreCase);
                    if (-1 != nIndex)
                    {
                        bSupported = true;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions become an E_EXCEPTION result carrying the exception text rather than
                // propagating.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IsThisObrefenDriver(...):- " + e.ToString();
            }
            return gpResult;
        }
        #region Private Data Members

        /// <summary>
        /// Fixed list of model-name substrings; a driver name needs to contain only one of them to
        /// count as supported.
        /// </summary>
        static private string[] strArrObrefenInclusionPrinters = 
            {
                    "ColorQube 8570N PS",
                    "ColorQube 8570DN PS",
                    "ColorQube 8570DT PS",
                    "ColorQube 8570DX PS",
                    "ColorQube 8700XF PCL6",
                    "ColorQube 8700XF PS",
                    "ColorQube 8700S PCL6",
                    "ColorQube 8700S PS",
                    "ColorQube 8700X PCL6",
                    "ColorQube 8700X PS",
                    "ColorQube 8870 PS",
                    "ColorQube 8860 PS",
                    "ColorQube 8900X PCL6",
                    "ColorQube 8900X PS",                  
                    "Phaser 8400N PS",
                    "Phaser 8400DP PS",
                    "Phaser 8400DX PS",
                    "Phaser 8500N PS",
                    "Phaser 8500DN PS",
                    "Phaser 8550DP PS",
                    "Phaser 8550DT PS",
                    "Phaser 8550DX PS",
                    "Workcentre C2424 PS",                  
                    "Phaser 8560MFP PS",
                    "Phaser 8560N PS",
                    "Phaser 8560DN PS",
                    "Phaser 8560DT PS",
                    "Phaser 8560DX PS",                                                                   
                    "Phaser 8860 PS",
                    "ColorQube 9201",   
                    "ColorQube 9202",
                    "ColorQube 9203",
                    "ColorQube 9301",
                    "ColorQube 9302",
                    "ColorQube 9303",
						"Phaser 8400B", "Phaser 8400N", "Phaser 8400DP", "Phaser 8400DX", "Phaser 8400", 
						"Phaser 8500N", "Phaser 8500DN", "Phaser 8500",
						"Phaser 8550DP", "Phaser 8550DT", "Phaser 8550DX", "Phaser 8550",
						"Workcentre C2424", "Phaser 8560MFP", "Phaser 8560N", "Phaser 8560DN", "Phaser 8560DT", "Phaser 8560DX", "Phaser 8560", 
						"Phaser 8570N", "Phaser 8570DN", "Phaser 8570DT", "Phaser 8570", 
						"Phaser 8860DN", "Phaser 8860MFP", "Phaser 8860",
                        "ColorQube 8570DN", "ColorQube 8570DT", "ColorQube 8570DX", "ColorQube 8570N", 
						"ColorQube 8570", "ColorQube 8700XF", "ColorQube 8700S", "ColorQube 8700X", 
						"ColorQube 8870DN", "ColorQube 8870DT", "ColorQube 8870N", "ColorQube 8870", 
						"ColorQube 8860DN", "ColorQube 8860MFP", "ColorQube 8860", 
						"ColorQube 8900X", "ColorQube 8900", "ColorQube 8880", "ColorQube 8580"
            };
        #endregion
    }
}
