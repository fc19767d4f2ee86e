/*
 * Decides whether a list box item's painted page area overlaps a given visible rectangle.
 * FullyContains maps the item's bounds into the coordinates of an ancestor grid. If even those
 * bounds miss the visible rectangle, it stops there; otherwise it asks RectOfSelectedArea for the
 * smaller painted rectangle inside the item and tests that one. Both methods report their outcome
 * through a GPResult and catch exceptions into its error code and message rather than throwing.
 */
using MIREVO;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// Holds static helpers only and keeps no state, so calls for different items are independent
    /// of each other.
    /// </summary>
    class GPMethods
    {
        /// <summary>
        /// To check listbox items are out side the visible range
        /// </summary>
        /// <param name="parent">Visible area's boundary</param>
        /// <param name="child">Each pages </param>
        /// <param name="mainGrid">Ancestor grid the page is transformed to</param>
        /// <param name="bContains">Whether the page's selected area intersects the visible area</param>
        /// <returns>Contains pages in boundary or not</returns>
        public static GPResult FullyContains(Rect parent, FrameworkElement child, Grid mainGrid, out bool bContains)
        {
            GPResult result = new GPResult(); // It is for any return type error
            // bContains starts false, so the early return and the exception path both report the
            // page as not visible.
            bContains = false;
            try
            {
                Point childTopLeft = new System.Windows.Point(0, 0);
                Point childBottomRight = new System.Windows.Point(0, 0);
                Rect calculatedSelectedArea = new Rect(childTopLeft, childBottomRight);

                // Only ListBoxItem children are handled; any other element returns S_FALSE with
                // bContains still false, before any transform work.
                var child1 = child as ListBoxItem;
                if (child1 == null)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                    return result;
                }

                // The item's content supplies the page sizes used by RectOfSelectedArea; the
                // as-cast yields null when the content does not implement the interface.
                var child2 = child1.Content as IGPCustomListBoxItem;

                // Both corners go through the same transform, giving the item's bounds in mainGrid
                // coordinates, the space parent is compared in. WPF throws when mainGrid is not an
                // ancestor of child, and that ends in the catch below.
                var childTransform = child.TransformToAncestor(mainGrid);
                var childTopLeftOrigin = childTransform.Transform(new Point(0, 0));
                var childBottomRightOrigin = childTransform.Transform(new Point(child.ActualWidth, child.ActualHeight));
                Rect rootElementRect = new System.Windows.Rect(childTopLeftOrigin, childBottomRightOrigin);

                // A cheap test on the whole item comes first; the painted area lies inside the
                // item, so a miss here means the painted area misses too.
                if (parent.IntersectsWith(rootElementRect))
                {
                    if (GPResult.FAILED(RectOfSelectedArea(rootElementRect, child2, ref calculatedSelectedArea)))
                    {
                        result.ErrorCode = GPResult.E_EXCEPTION;
                    }
                    // The final answer uses the narrower painted rectangle, so margins around the
                    // page do not count as visible.
                    bContains = parent.IntersectsWith(calculatedSelectedArea);
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "FullyContains(...):- " + ex.ToString();
            }
            return result;
        }
        /// <summary>
        /// To get Selected area rectangle
        /// </summary>
        /// <param name="rectOfListBoxItem">ListBoxItem rect</param>
        /// <param name="igpItem">IGPCustomListBoxItem</param>
        /// <param name="rectOfSelectItem">To pass painted rectange of selected item</param>
        /// <returns>GPResult</returns>
        public static GPResult RectOfSelectedArea(Rect rectOfListBoxItem, IGPCustomListBoxItem igpItem, ref Rect rectOfSelectItem)
        {
            // To return GPResult Code
            GPResult result = new GPResult();
            try
            {
                // Portrait pages (height greater than width) get a width of six sevenths of
                // VisibleWidth, centred horizontally and placed 5 below the item's top. For
                // VisibleWidth 140 in an item 200 wide, dScale is 120 and the rectangle starts 40
                // in from the item's left edge. Square and landscape pages take the else branch.
                double dScale;
                double dBorderWidth = 5, dBorderHeight = 5;
                double dRemainingWidth, dRemainingHeight;
                Point childTopLeft;
                if (igpItem.FixedPageHeight > igpItem.FixedPageWidth)
                {
                    dScale = igpItem.VisibleWidth - (igpItem.VisibleWidth / 7);
                    dRemainingWidth = (rectOfListBoxItem.Width - dScale) / 2;
                    childTopLeft = new Point(rectOfListBoxItem.X + dRemainingWidth, rectOfListBoxItem.Y + dBorderHeight);
                    rectOfSelectItem = new Rect(childTopLeft.X, childTopLeft.Y, dScale, igpItem.VisibleHeight);
                }
                else
                {
                    // Landscape mirror: the height becomes six sevenths of VisibleHeight, centred
                    // vertically, with a 5 inset from the item's left; VisibleHeight 70 in an item
                    // 100 tall gives height 60 starting 20 down.
                    dScale = igpItem.VisibleHeight - (igpItem.VisibleHeight / 7);
                    dRemainingHeight = (rectOfListBoxItem.Height - dScale) / 2;
                    childTopLeft = new Point(rectOfListBoxItem.X + dBorderWidth, rectOfListBoxItem.Y + dRemainingHeight);
                    rectOfSelectItem = new Rect(childTopLeft.X, childTopLeft.Y, igpItem.VisibleWidth, dScale);
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // On exception rectOfSelectItem keeps the value the caller passed in, since each
                // branch assigns it only as its last step.
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "RectOfSelectedArea(...):- " + ex.ToString();
            }
            return result;
        }
    }
}
