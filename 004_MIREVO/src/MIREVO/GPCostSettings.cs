using SolviTec;

namespace MIREVO
{
    /// <summary>
    /// The costs the preview counts savings with, as the settings program stores them in TPIL.
    /// </summary>
    public static class GPCostSettings
    {
        /// <summary>
        /// Sheet, colour-ink and black-ink cost of a printer; with no printer name, the defaults
        /// for new printers. strCurrency gets the currency symbol.
        /// </summary>
        public static GPResult GetPrinterCost(string strPrinterUniqueName, ref string strCurrency,
                                              out double dSheetCost, out double dColorInkCost, out double dBWInkCost)
        {
            GPResult gpResult;
            dSheetCost = 0;
            dColorInkCost = 0;
            dBWInkCost = 0;

            string strCurrencyID;
            string strCurrencySymbol;
            if (GPResult.FAILED(gpResult = TPILRW.GetCurrency(out strCurrencyID, out strCurrencySymbol)))
            {
                return gpResult;
            }
            strCurrency = strCurrencySymbol;

            if (string.IsNullOrEmpty(strPrinterUniqueName))
            {
                DefaultPrinterInfo defaultPrinterInfo = new DefaultPrinterInfo();
                if (!GPResult.FAILED(gpResult = TPILRW.GetDefaultPrinterInfo(defaultPrinterInfo)))
                {
                    dSheetCost = defaultPrinterInfo.DefSheetCost;
                    dColorInkCost = defaultPrinterInfo.DefColorInkCost;
                    dBWInkCost = defaultPrinterInfo.DefBWInkCost;
                }
            }
            else
            {
                PrinterInfo printerInfo = new PrinterInfo();
                printerInfo.strPUN = strPrinterUniqueName;
                if (!GPResult.FAILED(gpResult = TPILRW.GetPrinterInfo(printerInfo)))
                {
                    dSheetCost = printerInfo.dSheetCost;
                    dColorInkCost = printerInfo.dColorInkCost;
                    dBWInkCost = printerInfo.dBWInkCost;
                }
            }
            return gpResult;
        }
    }
}
