using System;
using System.IO;
using System.Security.AccessControl;
using Microsoft.Win32;
using MIREVO;

namespace SolviTec
{
    /// <summary>
    /// Where the installed product keeps its data, and its web addresses.
    /// </summary>
    public static class GPInfo
    {
        /// <summary>
        /// The product's data folder (Logs, Users\&lt;SID&gt;\Config, Users\&lt;SID&gt;\Report), in the
        /// machine's common application data, ending with a separator. Fails when the product is
        /// not installed, i.e. HKLM\Software\ZalviDor is missing.
        /// </summary>
        public static GPResult GetGPFolder(out string strGPFolder)
        {
            GPResult gpResult = new GPResult();
            strGPFolder = null;
            try
            {
                using (RegistryKey gpKey = GPRegHelper.GetGPKey(RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey))
                {
                    if (null == gpKey)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        strGPFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZalviDor")
                                      + Path.DirectorySeparatorChar;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGPFolder(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The absolute web address for a product link; a bare host name gets http://.
        /// </summary>
        public static GPResult GetFormattedGPURL(string strURL, out string strFormattedURL)
        {
            GPResult gpResult = new GPResult();
            strFormattedURL = string.Empty;
            Uri uri;
            string strTrimmed = (strURL ?? string.Empty).Trim();
            if (!strTrimmed.Contains("://"))
            {
                strTrimmed = "http://" + strTrimmed;
            }
            if (Uri.TryCreate(strTrimmed, UriKind.Absolute, out uri) && (Uri.UriSchemeHttp == uri.Scheme || Uri.UriSchemeHttps == uri.Scheme))
            {
                strFormattedURL = uri.AbsoluteUri;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            else
            {
                gpResult.ErrorCode = GPResult.E_INVALIDARG;
            }
            return gpResult;
        }
    }
}
