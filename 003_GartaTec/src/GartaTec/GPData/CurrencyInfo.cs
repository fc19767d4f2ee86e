/*
 * Holds one currency entry as public fields: its code, a string taken from the application
 * resources, and a display symbol. The two properties expose the first two fields.
 */
namespace GartaTec.GPData
{
    public class CurrencyInfo
    {
        public string strCurrencyID;
        public string strResourceId;
        public string strCurrencySymbol;

        public CurrencyInfo(string CurrencyID, string resourceId, string currencySymbol)
        {
            this.strCurrencyID = CurrencyID;
            this.strResourceId = resourceId;
            this.strCurrencySymbol = currencySymbol;
        }
        /// <summary>
        /// Reads and writes the resource string, not the symbol.
        /// </summary>
        public string Currency
        {
            get
            {
                return this.strResourceId;
            }
            set
            {
                this.strResourceId = value;
            }
        }

        public string CurrenyID
        {
            get
            {
                return this.strCurrencyID;
            }
            set
            {
                this.strCurrencyID = value;
            }
        }
    }
}
