/*
 * Holds one medium's physical size, offsets, actual size and X and Y resolution as eight unsigned
 * integers, each exposed through a plain get and set property with no checks.
 */
namespace SolviTec
{
    #region Common Structs


    /// <summary>
    /// As a struct it is copied on assignment, so setting a property on a copy leaves the original
    /// unchanged; a default instance has all eight values at zero.
    /// </summary>
    public struct MEDIASPECS
    {
        /// <summary>
        /// Being uint, these fields cannot hold negative sizes, offsets or resolutions.
        /// </summary>
        private uint unPhysicalWidth;
        private uint unPhysicalHeight;
        private uint unOffsetX;
        private uint unOffsetY;
        private uint unActualWidth;
        private uint unActualHeight;
        private uint unResolutionX;
        private uint unResolutionY;

        public uint PhysicalWidth
        {
            get { return unPhysicalWidth; }
            set { unPhysicalWidth = value; }
        }
        public uint PhysicalHeight
        {
            get { return unPhysicalHeight; }
            set { unPhysicalHeight = value; }
        }
        public uint OffsetX
        {
            get { return unOffsetX; }
            set { unOffsetX = value; }
        }
        public uint OffsetY
        {
            get { return unOffsetY; }
            set { unOffsetY = value; }
        }
        public uint ActualWidth
        {
            get { return unActualWidth; }
            set { unActualWidth = value; }
        }
        public uint ActualHeight
        {
            get { return unActualHeight; }
            set { unActualHeight = value; }
        }
        public uint ResolutionX
        {
            get { return unResolutionX; }
            set { unResolutionX = value; }
        }
        public uint ResolutionY
        {
            get { return unResolutionY; }
            set { unResolutionY = value; }
        }
    }

    #endregion
}
