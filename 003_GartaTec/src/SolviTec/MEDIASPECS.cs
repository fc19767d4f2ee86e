/*
 * Holds eight unsigned values describing a print medium: physical width and height, an X and Y
 * offset, actual width and height, and X and Y resolution. Each value has a plain get/set property
 * with no checks.
 */
using MIREVO;

namespace SolviTec
{
    /// <summary>
    /// C# structs default to sequential layout, so the field order below fixes the byte layout seen
    /// by any marshaling of this struct; reordering fields changes it. As a value type, it is
    /// copied on assignment.
    /// </summary>
    public struct MEDIASPECS
    {
        // Data member
        private uint unPhysicalWidth;
        private uint unPhysicalHeight;
        private uint unOffsetX;
        private uint unOffsetY;
        /// <summary>
        /// Nothing ties the actual size to the physical size, so callers must keep these consistent
        /// themselves.
        /// </summary>
        private uint unActualWidth;
        private uint unActualHeight;
        private uint unResolutionX;
        private uint unResolutionY;

        /// <summary>
        /// Property PhysicalWidth
        /// </summary>
        public uint PhysicalWidth
        {
            get { return this.unPhysicalWidth; }
            // Setters accept any uint, zero included, and a new struct starts with every field at
            // 0.
            set { this.unPhysicalWidth = value; }
        }

        /// <summary>
        /// Property PhysicalHeight
        /// </summary>
        public uint PhysicalHeight
        {
            get { return this.unPhysicalHeight; }
            set { this.unPhysicalHeight = value; }
        }


        /// <summary>
        /// Property OffsetX
        /// </summary>
        public uint OffsetX
        {
            get { return this.unOffsetX; }
            set { this.unOffsetX = value; }
        }

        /// <summary>
        /// Property OffsetY
        /// </summary>
        public uint OffsetY
        {
            get { return this.unOffsetY; }
            set { this.unOffsetY = value; }
        }


        /// <summary>
        /// Property ActualWidth
        /// </summary>
        public uint ActualWidth
        {
            get { return this.unActualWidth; }
            set { this.unActualWidth = value; }
        }

        /// <summary>
        /// Property ActualHeight
        /// </summary>
        public uint ActualHeight
        {
            get { return this.unActualHeight; }
            set { this.unActualHeight = value; }
        }


        /// <summary>
        /// Property ResolutionX
        /// </summary>
        public uint ResolutionX
        {
            get { return this.unResolutionX; }
            set { this.unResolutionX = value; }
        }

        /// <summary>
        /// Property ResolutionY
        /// </summary>
        public uint ResolutionY
        {
            get { return this.unResolutionY; }
            set { this.unResolutionY = value; }
        }
    }//MEDIASPECS
}
