using System.Printing;

namespace MIREVO
{
    #region IGPXPSCommon                                              ---INTERFACE
    /// <summary>
    /// This interface defines some common functionalities 
    /// for an XPS part, such as printticket, part name.
    /// </summary>
    public interface IGPXPSCommon
    {
        #region Public Methods
        /// <summary>
        /// Returns the part's print ticket through an out parameter, with the outcome in the
        /// result.
        /// </summary>
        GPResult                        CopyTo(out PrintTicket printTicket);
        #endregion
        
        #region Propeties
        PrintTicket PartPrintTicket
        {
            get;set;
        }
        /// <summary>
        /// Offers the same part print ticket as XML text, beside the PrintTicket object form.
        /// </summary>
        string      PartPrintTicketXML
        {
            get;set;
        }
        #endregion
    }
    #endregion
}
