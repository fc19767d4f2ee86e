using System.Xml;

namespace MIREVO
{
    /// <summary>
    /// Type of function
    /// </summary>
    public enum FilterServiceType
    {
        /// <summary>
        /// The default value of this enum is ObjectIncludingService (0), so an unset field reads as
        /// an including service.
        /// </summary>
        ObjectIncludingService,
        ObjectRemovingService,
        ObjectNotPresent,
    }

    /// <summary>
    /// Sweep direction
    /// </summary>
    public enum EfSweep
    {
        /// <summary>
        /// None is last (2), so a default-initialised value is CounterClockwise rather than None.
        /// </summary>
        CounterClockwise,
        Clockwise,
        None
    }

    /// <summary>
    /// Type of segment
    /// </summary>
    public enum ETypeOFSegment
    {
        /// <summary>
        /// None is 0, so a default-initialised segment type reads as None.
        /// </summary>
        None,
        LineSegment,
        HorizontalLine,
        VerticalLine,
        CubicBezierCurve,
        SmoothCubicBezierCurve,
        QuadraticBezierCurve,
        ArcSegment,
    };

    /// <summary>
    ///  Type of fill
    /// </summary>
    public enum GPFPBrushType
    {
        /// <summary>
        /// None is last (5), so default(GPFPBrushType) is GPFPSolidColor; set None explicitly when
        /// there is no brush.
        /// </summary>
        GPFPSolidColor,
        GPFPLinearGradient,
        GPFPVisual,
        GPFPImage,
        GPFPRadialGradient,
        None
    };

    /// <summary>
    ///  Element property
    /// </summary>
    public enum GPFPElementType
    {
        None,
        GPFPFixedPage,
        GPFPCanvas,
        GPFPPath,
        GPFPGlyph,
        GPFPVisualBrush, 
        GPFPImageBrush, 
        GPFPSolidColorBrush
    };

    /// <summary>
    /// Returns the element through an out parameter, so it must be assigned on every return path,
    /// failing results included.
    /// </summary>
    public delegate GPResult GetElementDelegate(XmlNode gpXmlNode, out GPFPElement gpFPElement);

    /// <summary>
    /// Brush Interfaces
    /// </summary>
    public interface IGPFPBrush
    {
        /// <summary>
        /// Brushes Type
        /// </summary>
        GPFPBrushType GetBrushType();
    }

    /// <summary>
    /// Iterator interface
    /// </summary>
    public interface IGPFPIterator
    {
        GPResult Reset();
        GPResult GetNextElement(out GPFPElement gpFPElement);
        /// <summary>
        /// The index is unsigned, so callers cannot pass a negative position.
        /// </summary>
        GPFPElement this[uint unIndex] { get; }
    };

    /// <summary>
    /// Segment interface
    /// </summary>
    public interface IGPFPSegment
    {
        /// <summary>
        /// Method return type of segment
        /// </summary>
        GPResult GetType(out ETypeOFSegment typeofSegment);
    }

    /// <summary>
    /// Method for obtaining and customization the FixedPage
    /// </summary>
    public interface IGPFixedPageExt
    {
        GPResult GetGPFPFixedPage (out GPFPFixedPage gpFPFixedPage);
        GPResult SetGPFPFixedPage (GPFPFixedPage gpFPFixedPage);
    }
}
