namespace MIREVO
{
    /// <summary>
    /// A filter of the preview's pipeline with the communicator it was started with. A value
    /// type: the window reuses one instance (Empty) and the list keeps copies.
    /// </summary>
    public struct GPFilterData
    {
        public IGPPipelineFilter igpFilter;
        public IGPPipelineCommunicator igpPipelineCommunicator;

        public void Empty()
        {
            igpFilter = null;
            igpPipelineCommunicator = null;
        }
    }
}
