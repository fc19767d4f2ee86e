using System.Collections.Generic;
using System.Windows;

namespace MIREVO
{
    /// <summary>
    /// Represents the GPFPPathFigure.
    /// </summary>
    public class GPFPPathFigure
    {
        #region Class Members
        /// <summary>
        /// Intializes m_gpFPSegmentCollection.
        /// </summary>
        private List<IGPFPSegment> m_gpFPSegmentCollection;

        /// <summary>
        /// Intializes isclosed flag.
        /// </summary>
        private bool m_bIsClosed;

        /// <summary>
        /// Intializes isfilled flag.
        /// </summary>
        private bool m_bIsFilled = true;

        /// <summary>
        /// The start point defaults to (0,0) until it is set.
        /// </summary>
        private Point m_ptStartPoint;
        
        #endregion

        #region Properties
        /// <summary>
        /// Get/Set SegmentCollection.
        /// </summary>
        public List<IGPFPSegment> GPFPSegmentCollection
        {
            get 
            {
                return m_gpFPSegmentCollection;
            }
            // The setter accepts null, so callers can end up with no segment list. The constructor
            // always creates an empty one.
            set 
            {
                m_gpFPSegmentCollection = value;
            }
        }

        /// <summary>
        /// Get/Set mbIsClosed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return m_bIsClosed;
            }
            set
            {
                m_bIsClosed = value;
            }
        }

        /// <summary>
        /// Get/Set mbIsFilled.
        /// </summary>
        public bool IsFilled
        {
            get
            {
                return m_bIsFilled;
            }
            set
            {
                m_bIsFilled = value;
            }
        }

        public Point StartPoint
        {
            get
            {
                return m_ptStartPoint;
            }
            set
            {
                m_ptStartPoint = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of GPFPPathFigure.
        /// </summary>
        public GPFPPathFigure()
        {
            m_gpFPSegmentCollection = new List<IGPFPSegment>();
        }
        #endregion
    }

    /// <summary>
    /// A path geometry made of an ordered list of figures and an optional transform. The transform
    /// stays null until it is assigned.
    /// </summary>
    public class GPFPPathGeometry
    {

        #region Class Members

        /// <summary>
        /// Intializes m_gpFPPathCollection.
        /// </summary>
        private List<GPFPPathFigure> m_pathFigureCollection;

        /// <summary>
        /// Intializes matrixtransform 
        /// </summary>
        private GPFPMatrixTransform m_transform;

        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets transform value
        /// </summary>
        public GPFPMatrixTransform Transform
        {
            get
            {
                    return m_transform;
            }
            set
            {
                m_transform = value;
            }
        }

        /// <summary>
        /// Get/Set PathCollection.
        /// </summary>
        public List<GPFPPathFigure> PathFigureCollection
        {
            get 
            {
                return m_pathFigureCollection;
            }
            set
            {
                m_pathFigureCollection = value;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of GPFPPathGeometry.
        /// </summary>
        public GPFPPathGeometry()
        {
            // Create new collection of path figures.
            m_pathFigureCollection = new List<GPFPPathFigure>();
        }
        #endregion
    }
}
