/*
 * Six ranges, Hour to Year, with None last at value 5.
 */
using System;


namespace GPReportApp
{
    public enum Range { Hour, Day, Week, Month, Year, None };
}
