/*
 * Builds a fixed table of 26 currencies in the constructor and answers lookups by currency code.
 * Each entry holds a code, a resource string and a symbol. Both lookups scan the list from the
 * start and use the first entry whose code equals the argument under case-sensitive ordinal
 * comparison. GetCurrencyIndex returns the list position, so the constructor's order defines the
 * indices callers see. GetCurrencySymbol copies the symbol into a ref parameter and reports the
 * outcome in a GPResult.
 */
using System;
using System.Collections;

namespace GartaTec.GPData
{
    public class GPCurrency
    {
        /// <summary>
        /// Must hold only CurrencyInfo objects, because both lookups cast every element they visit,
        /// and anything else added through GetItems makes the cast throw.
        /// </summary>
        private ArrayList m_alCurrencyInfo = new ArrayList();

        public GPCurrency ()
        {
            // Order matters because GetCurrencyIndex returns positions in this list: "AUD" is 0
            // and "USD" is 25. Several codes share a symbol such as "$" or "kr", so a symbol
            // cannot be mapped back to a single code.
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "AUD", Properties.GPStringResource.IDS_CURRSYM_1, "$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "BRL", Properties.GPStringResource.IDS_CURRSYM_2, "R$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "CAD", Properties.GPStringResource.IDS_CURRSYM_3, "$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "CNY", Properties.GPStringResource.IDS_CURRSYM_4, "¥" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "DKK", Properties.GPStringResource.IDS_CURRSYM_5, "kr" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "EUR", Properties.GPStringResource.IDS_CURRSYM_6, "€" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "HKD", Properties.GPStringResource.IDS_CURRSYM_7, "HK$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "HUF", Properties.GPStringResource.IDS_CURRSYM_8, "Ft" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "INR", Properties.GPStringResource.IDS_CURRSYM_9, "Rs" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "JPY", Properties.GPStringResource.IDS_CURRSYM_10, "¥" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "KPW", Properties.GPStringResource.IDS_CURRSYM_11, "₩" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "KRW", Properties.GPStringResource.IDS_CURRSYM_12, "₩" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "MYR", Properties.GPStringResource.IDS_CURRSYM_13, "RM" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "MXN", Properties.GPStringResource.IDS_CURRSYM_14, "$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "NZD", Properties.GPStringResource.IDS_CURRSYM_15, "$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "NOK", Properties.GPStringResource.IDS_CURRSYM_16, "kr" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "RON", Properties.GPStringResource.IDS_CURRSYM_17, "lei" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "RUB", Properties.GPStringResource.IDS_CURRSYM_18, "руб" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "SGD", Properties.GPStringResource.IDS_CURRSYM_19, "$" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "ZAR", Properties.GPStringResource.IDS_CURRSYM_20, "R" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "SEK", Properties.GPStringResource.IDS_CURRSYM_21, "kr" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "CHF", Properties.GPStringResource.IDS_CURRSYM_22, "CHF" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "THB", Properties.GPStringResource.IDS_CURRSYM_23, "฿" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "TRY", Properties.GPStringResource.IDS_CURRSYM_24, "TL" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "GBP", Properties.GPStringResource.IDS_CURRSYM_25, "£" ) );
            m_alCurrencyInfo.Add ( new CurrencyInfo ( "USD", Properties.GPStringResource.IDS_CURRSYM_26, "$" ) );
        }

        public ArrayList GetItems
        {
            get
            {
                // Returns the list itself rather than a copy, so changes a caller makes affect
                // every later lookup on this instance.
                return ( m_alCurrencyInfo );
            }
        }

        public int GetCurrencyIndex(string CurrencyID)
        {
            // Stays -1 when no code matches, which also covers null and differently cased input
            // such as "usd".
            int index = -1; 
            MIREVO.GPResult result = new MIREVO.GPResult();
            try
            {
                for ( int i = 0; i < m_alCurrencyInfo.Count ; i++ )
                {
                    if ( ((CurrencyInfo)m_alCurrencyInfo[i]).CurrenyID == CurrencyID )
                    {
                        index = i;
                        break;
                    }
                }
                result.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch ( Exception e )
            {
                // The exception is caught here, so callers receive -1 rather than an exception,
                // since no match had been found when the cast failed.
                result.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                result.ErrorMessage = e.ToString ();
            }
            return ( index );
        }

        public MIREVO.GPResult GetCurrencySymbol ( string strCurrencyID, ref string strCurrencySymbol )
        {
            // If no code matches, the loop ends without setting S_OK or touching
            // strCurrencySymbol, so callers should check the result before using the symbol.
            MIREVO.GPResult result = new MIREVO.GPResult ();

            try
            {
                for ( int i = 0; i < m_alCurrencyInfo.Count; i++ )
                {
                    if ( ( (CurrencyInfo)m_alCurrencyInfo [ i ] ).CurrenyID == strCurrencyID )
                    {
                        // The first match wins, and the ref argument keeps its previous value
                        // unless this line runs.
                        strCurrencySymbol = ( (CurrencyInfo)m_alCurrencyInfo [ i ] ).strCurrencySymbol;
                        result.ErrorCode = MIREVO.GPResult.S_OK;
                        break;
                    }
                }
            }
            catch ( Exception e )
            {
                result.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                result.ErrorMessage = "GetCurrencySymbol() :- " + e.ToString ();
            }
            return ( result );
        }
    }
}
