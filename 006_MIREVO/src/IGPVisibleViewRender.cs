/*
 * Reports whether a page index is currently visible, and the view's zoom percentage.
 */
namespace MIREVO
{
    public interface IGPVisibleViewRender
    {
        GPResult                            IsPageVisible(int nPageIndex, out bool bIsVisible);
        double                              ZoomPercentage
        {
            get;
        }
    }
}
