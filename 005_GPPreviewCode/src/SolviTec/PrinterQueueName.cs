/*
 * Declares the license enums. EGPLicenseType lists each edition alongside its trial variant, and
 * ELicenseState gives trial, expired or unlimited. ELicenseType and ETrialDuration carry explicit
 * numeric values.
 */
namespace SolviTec
{
    public enum EGPLicenseType
    {
        HomePremiumTrial,
        HomePremium,
        AnalyticsOnlyTrial,
        AnalyticsOnly,
        EnterprisePreviewOnlyTrial,
        EnterprisePreviewOnly,
        EnterprisePAOnlyTrial,
        EnterprisePAOnly,
        EnterpriseSuiteTrial,
        EnterpriseSuite
    };
    public enum ELicenseState
    {
        Trial, Expired, Unlimited
    };
    public enum ELicenseType
    {
        /// <summary>
        /// None is 0 and HomePremium jumps to 2, so the later members follow on as 3 to 6.
        /// </summary>
        None, HomePremium=2, AnalyticsOnly, EnterprisePreviewOnly, EnterprisePAOnly, EnterpriseSuite
    }
    public enum ETrialDuration
    {
        /// <summary>
        /// After None, the values step by 16 from 48 up to 144.
        /// </summary>
        None, Trial15Days = 48, Trial30Days = 64, Trial45Days = 80, Trial60Days = 96, Trial6Months=112, TrialOneYear=128, Unlimited=144
    }
}
