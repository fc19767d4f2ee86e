namespace GPPreviewCode
{
    /// <summary>
    /// Escape ids the preview's own filters answer (IGPEscape.Escape).
    /// </summary>
    public enum GPEscapeID
    {
        /// <summary>
        /// Sent to the sink by the source (and the window) when the driver's preview parameters
        /// have been read, so printing may start.
        /// </summary>
        PP_STARTPRINT = 72
    }
}
