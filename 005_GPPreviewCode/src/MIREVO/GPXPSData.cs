namespace MIREVO
{
    /// <summary>
    /// One XPS part (sequence, document or page) as it travels through a pipeline queue.
    /// </summary>
    public class GPXPSData : IGPXPSData
    {
        public GPXPSData(GPXPSPartType ePartType, object objXPSPart)
        {
            PartType = ePartType;
            XPSPart = objXPSPart;
        }

        public GPXPSPartType PartType { get; set; }

        public object XPSPart { get; set; }
    }
}
