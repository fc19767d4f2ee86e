/*
 * Holds a background element with its bounding rectangle and two flags, all exposed through plain
 * read-write properties without validation.
 */
using MIREVO;
using System.Windows;

namespace TalriVo
{
    public class BackgroundElmt
    {
        GPFPElement gpfpelmt ; //shape element
        Rect boundingrect ;//To Store the bounding rect of the Background Element
        bool bIsFill;
        bool bIsFigureCollection;
        public GPFPElement Element
        {
            set { gpfpelmt = value; }
            get { return gpfpelmt; }

        }
        /// <summary>
        /// Rect is a struct, so until set this is the default all-zero rectangle, not Rect.Empty.
        /// </summary>
        public Rect BoundingRect
        {
            set { boundingrect = value; }
            get { return boundingrect; }

        }
        /// <summary>
        /// Both flags are false until assigned.
        /// </summary>
        public bool IsFill
        {
            set { bIsFill = value; }
            get { return bIsFill; }

        }
        public bool IsFigureCollection
        {
            set { bIsFigureCollection = value; }
            get
            {
                return bIsFigureCollection;
            }
        }

    }
}
