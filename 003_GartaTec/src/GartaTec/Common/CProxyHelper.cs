namespace GartaTec.Common
{
    class CProxyHelper
    {
        /// <summary>
        /// Spilt the Address and Port from the given text.
        /// </summary>
        /// <param name="strText"></param>
        /// <param name="strAddress"></param>
        /// <param name="unPort"></param>
        /// <returns></returns>
        public static MIREVO.GPResult SpiltAddressAndPort(string strText, out string strAddress, out uint unPort)
        {
            // Starts as S_FALSE. S_OK is returned only when there is no colon or a valid port was
            // split off.
            MIREVO.GPResult drResult = new MIREVO.GPResult("", MIREVO.GPResult.S_FALSE);
            strAddress = string.Empty;
            unPort = 0;
            try
            {
                // At times the Address supplied by the user can have the port number appended. We will only see to it that it ends there.
                // Whether the address supplied is a Valid Internet Numeric or Not will be taken care by the Proxy Server API.
                int iIndex = strText.LastIndexOf(':');
                if (-1 == iIndex)
                {
                    // \: is not present.  
                    strAddress = strText.Trim();
                    // No port given is reported as port 0 with S_OK.
                    unPort = 0;
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
                else
                {
                    // uint.TryParse rejects signs and an empty suffix, so "host:" and "host:-1"
                    // take the else branch.
                    if (uint.TryParse(strText.Substring(iIndex + 1).Trim(), out unPort))
                    {
                        // Check for the No Invalid Port Range 0 - 65535
                        if (65535 < unPort)
                        {
                            strAddress = strText.Trim();
                            unPort = 0;
                            drResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                            return drResult;
                        }
                        // The address is only trimmed, and may be empty, as in ":8080".
                        strAddress = strText.Substring(0, iIndex).Trim();
                    }
                    else
                    {
                        // Not valid, maybe an Internet Address which the user has modified, Let the Proxy Server API do the task of validations of the Proxy Address.
                        // return the whole string as Proxy Address str.
                        strAddress = strText.Trim();
                        unPort = 0;
                        drResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                        return drResult;
                    }
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = ex.ToString();
            }
            return drResult;
        }
    }
}
