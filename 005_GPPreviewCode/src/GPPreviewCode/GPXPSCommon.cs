/*
 * Keeps a part's print ticket in two forms, a PrintTicket object and its XML text, and builds one
 * from the other only when it is read. Setting either form clears the other, so the next read of
 * the missing form rebuilds it from the one set last. All reads and writes go through one lock
 * object.
 */
using System;
using System.IO;
using System.Text;
using System.Printing;

using MIREVO;

namespace GPPreviewCode
{
    #region GPXPSCommon

    internal class GPXPSCommon : IGPXPSCommon
    {
        #region Interface Methods

        #region CopyTo
        /// <summary>
        /// Returns a clone, so the caller can change it without touching this part, and gives S_OK
        /// with null when neither form is set. The getter takes the same lock again inside this
        /// one, which Monitor allows on the same thread.
        /// </summary>
        public GPResult 
        CopyTo(
		    out PrintTicket printTicket)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            printTicket = null;

            try
            {
                lock (_LockObject)
                {
                    if (null != this.PartPrintTicket)
                    {
                        printTicket = this.PartPrintTicket.Clone();
                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CopyTo(...) :- " + e.ToString();
            }

            return gpResult;
        }
        #endregion CopyTo
        #endregion Interface Methods

        #region Interface Methods Implementations

        #region PartPrintTicket
        public PrintTicket PartPrintTicket
        {
            get
            {
                PrintTicket printTicket;

                lock (_LockObject)
                {
                    if ((null == _partPrintTicket) &&
                         (false == string.IsNullOrEmpty(_strPrintTicketXML)))
                    {
                        // Parsed from the UTF-8 bytes of the XML on the first read after the XML
                        // was set, then cached until a setter runs.
                        _partPrintTicket = new PrintTicket(new MemoryStream(UTF8Encoding.UTF8.GetBytes(_strPrintTicketXML)));
                    }

                    printTicket = _partPrintTicket;
                }
                return printTicket;
            }
            set
            {
                lock (_LockObject)
                {
                    _partPrintTicket = value;
                    _strPrintTicketXML = string.Empty;
                }
            }
        }
        #endregion PartPrintTicket

        #region PartPrintTicketXML
        public string PartPrintTicketXML
        {
            get
            {
                string strPrintTicketXML;

                lock (_LockObject)
                {
                    if ((true == string.IsNullOrEmpty(_strPrintTicketXML)) &&
                         (null != _partPrintTicket))
                    {
                        // Serialized once and kept until either setter clears it.
                        using (MemoryStream ms = _partPrintTicket.GetXmlStream())
                        {
                            Byte[] byteContent = ms.ToArray();
                            _strPrintTicketXML = UTF8Encoding.UTF8.GetString(byteContent);
                        }
                    }

                    strPrintTicketXML = _strPrintTicketXML;
                }
                return strPrintTicketXML;
            }
            set
            {
                lock (_LockObject)
                {
                    _strPrintTicketXML = value;
                    _partPrintTicket = null;
                }
            }
        }
        #endregion PartPrintTicketXML
        #endregion Interface Methods Implementations


        #region PrivateDataMembers

        //Holds the Part print ticket XML as a string.
        //_strPrintTicketXML = "" => Print ticket has been changed
        private string _strPrintTicketXML = string.Empty;
        /// <summary>
        /// Null while only the XML form is current, or when no ticket has been set.
        /// </summary>
        private PrintTicket _partPrintTicket = null;

        private object _LockObject = new object();

        #endregion DataMembers
    }
    
    #endregion GPXPSCommon
}
