/*
 * Declares two callback delegates that return nothing: one takes no arguments and one takes an
 * object array.
 */
namespace TalriVo
{
    public delegate void ReportSummary();
    public delegate void ReportSummaryObj(object[] objArray);
}
