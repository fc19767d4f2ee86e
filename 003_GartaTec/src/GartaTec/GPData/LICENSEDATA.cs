/*
 * Holds a license's user, company, type, key, expiry text, remaining days, state and a dirty flag,
 * and Clone copies them into a new instance. The constructor sets every string to empty rather
 * than null. The two flags start false, the day count starts at zero, and LicenseState keeps its
 * type's default.
 */
using System;
using SolviTec;

namespace GartaTec.GPData
{
    public class LICENSEDATA : ICloneable
    {
        public string strUserName;
        public string strCompanyName;
        public string strLicenseType;
        private bool bLicenseExist;
        private string strLicenseKey;
        public bool bLicenseDirtyFlag;

        private string strExpiry;
        /// <summary>
        /// Unsigned, so a value below zero cannot be stored.
        /// </summary>
        private uint nRemainingDays;
        public ELicenseState LicenseState;

        public LICENSEDATA()
        {
            this.strUserName = string.Empty;
            this.strCompanyName = string.Empty;
           
            this.strLicenseKey = string.Empty;
            this.strExpiry = string.Empty;
            this.strLicenseType = string.Empty;
     
        }

        public uint RemainingDays
        {
            get
            {
                return this.nRemainingDays;
            }

            set
            {
                this.nRemainingDays = value;
            }
        }
      
        public bool LicenseExist
        {
            get
            {
                return this.bLicenseExist;
            }

            set
            {
                this.bLicenseExist = value;
            }
        }

        public string LicenseKey
        {
            get
            {
                return this.strLicenseKey;
            }

            set
            {
                this.strLicenseKey = value;
            }
        }

        public string Expiry
        {
            get
            {
                return this.strExpiry;
            }
            set
            {
                this.strExpiry = value;
            }
        }

        /// <summary>
        /// Copies field by field into a fresh instance. Strings are immutable, so sharing their
        /// references still leaves the copy's text independent of the source.
        /// </summary>
        public virtual object Clone()
        {
            LICENSEDATA clonedObject = new LICENSEDATA();
            // The copy's dirty flag is false whatever the source holds, while every other field is
            // copied as is.
            clonedObject.bLicenseDirtyFlag = false;
            clonedObject.bLicenseExist = this.bLicenseExist;
            clonedObject.LicenseState = this.LicenseState;
            clonedObject.nRemainingDays = this.nRemainingDays;
            clonedObject.strCompanyName = this.strCompanyName;
            clonedObject.strExpiry = this.strExpiry;
            clonedObject.strLicenseKey = this.strLicenseKey;
            clonedObject.strLicenseType = this.strLicenseType;
            clonedObject.strUserName = this.strUserName;
            return clonedObject;
        }
    }
}
