/*
 * Groups printer, settings, license and about data in one container whose constructor gives each
 * part a new default instance, so a freshly built object has no null parts.
 */
namespace GartaTec.GPData
{
    public class GPConfigData
    {
        private PRINTERDATA printerData;
        public GPSETTINGSDATA GPSettings;
        private LICENSEDATA GPLicenseData;
        public ABOUTDATA AboutData;

        public PRINTERDATA PrinterData
        {
            set
            {
                this.printerData = value;
            }
            get
            {
                return this.printerData;
            }
        }

        public LICENSEDATA GPLicenseInfo
        {
            set
            {
                this.GPLicenseData = value;
            }
            get
            {
                return this.GPLicenseData;

            }

        }

        public GPConfigData()
        {
            this.printerData = new PRINTERDATA();
            this.GPSettings = new GPSETTINGSDATA();
            // Assigns through the GPLicenseInfo property rather than the field; its setter only
            // stores the value, so the result is the same as writing GPLicenseData directly.
            this.GPLicenseInfo = new LICENSEDATA();
            this.AboutData = new ABOUTDATA();

        }

    }
}
