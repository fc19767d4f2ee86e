using System;

namespace GPUserControls
{
    /// <summary>
    /// The date range chosen when the date picker's Go button is pressed.
    /// </summary>
    public class GPDatePickerEventArgs : EventArgs
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// Whether the date picker's Go button is enabled (both dates valid).
    /// </summary>
    public class GPGoButtonStatusEventArgs : EventArgs
    {
        public bool Status { get; set; }
    }
}
