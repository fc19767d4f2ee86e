/*
 * Maps each EColorID label to a flat color and to a vertical gradient, for drawing labels with
 * GDI+. A static constructor fills both tables once before first use. GetColor and GetID convert
 * between numeric IDs and flat colors in either direction, throwing InvalidCastException for
 * anything without a mapping. GetBrush builds a new gradient brush for a rectangle, which the
 * caller owns and should dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;


namespace SolviTec
{
    public class GPColorLabelMap
    {
        /// <summary>
        /// Flat colors used for both directions of lookup: GetColor reads by key, and GetID scans
        /// the values.
        /// </summary>
        static private Dictionary<EColorID, System.Drawing.Color> ColorList;
        static private Dictionary<EColorID, System.Drawing.Drawing2D.ColorBlend> ColorBlendList;

        private GPColorLabelMap()
        {
        }

        /// <summary>
        /// Both tables get the same three keys, so an ID valid for GetColor also works in GetBrush.
        /// </summary>
        static GPColorLabelMap()
        {
            ColorList = new Dictionary<EColorID, System.Drawing.Color>(3 /*SIZE*/);
            ColorList.Add(EColorID.Green, System.Drawing.Color.FromArgb(0x01, 0x97, 0x26));
            ColorList.Add(EColorID.Yellow, System.Drawing.Color.FromArgb(0xEF, 0xA3, 0x01));
            ColorList.Add(EColorID.Red, System.Drawing.Color.FromArgb(0xEE, 0x1c, 0x25));

            ColorBlendList = new Dictionary<EColorID, ColorBlend>(3 /*SIZE*/);
            ColorBlend colorBlend = new ColorBlend();
            // The five stops at quarter steps pair one-to-one with the five colors. GDI+ needs the
            // two arrays to be the same length, starting at 0 and ending at 1.
            colorBlend.Positions = new float[] { 0.0F, 0.25F, 0.50F, 0.75F, 1.0F };
            // Each blend steps from a lighter shade at the top to a darker one at the bottom.
            colorBlend.Colors = new Color[] { Color.FromArgb(0x01, 0xAF, 0x2a)
                                              , Color.FromArgb(0x01, 0xAA, 0x2a)
                                              , Color.FromArgb(0x01, 0xA3, 0x27)
                                              , Color.FromArgb(0x01, 0x9D, 0x26)
                                              , Color.FromArgb(0x01, 0x99, 0x25)
                                              };
            ColorBlendList.Add(EColorID.Green, colorBlend);
           
            colorBlend = new ColorBlend();
            colorBlend.Positions = new float[] { 0.0F, 0.25F, 0.50F, 0.75F, 1.0F };
            colorBlend.Colors = new Color[] { Color.FromArgb(0xFd, 0xdc, 0x00)
                                              , Color.FromArgb(0xfb, 0xd3, 0x00)
                                              , Color.FromArgb(0xfa, 0xc9, 0x00)
                                              , Color.FromArgb(0xf7, 0xbd, 0x00)
                                              , Color.FromArgb(0xf6, 0xb5, 0x00)
                                                          };
            ColorBlendList.Add(EColorID.Yellow, colorBlend);

            colorBlend = new ColorBlend();
            colorBlend.Positions = new float[] { 0.0F, 0.25F, 0.50F, 0.75F, 1.0F };
            colorBlend.Colors = new Color[] { Color.FromArgb(0xff, 0x00, 0x00)
                                              , Color.FromArgb(0xf9, 0x00, 0x00)
                                              , Color.FromArgb(0xef, 0x00, 0x00)
                                              , Color.FromArgb(0xe5, 0x00, 0x00)
                                              , Color.FromArgb(0xde, 0x00, 0x00)
                                              };
            ColorBlendList.Add(EColorID.Red, colorBlend);
        }

        /// <summary>
        /// retrieves the Color object which corresponds to a particular color ID
        /// </summary>
        /// <param name="ColorId"></param>
        /// <returns></returns>
        static public Color GetColor(uint ColorId)
        {
            // Casting a uint to the enum never fails on its own, so IsDefined rejects values with
            // no named member. TryGetValue then rejects named members that have no color.
            if (!Enum.IsDefined(typeof(EColorID), (EColorID)ColorId))
            {
                throw new InvalidCastException();
            }

            Color oColor;
            if (!ColorList.TryGetValue((EColorID)ColorId, out oColor))
            {
                // if we don't have a mapping for this value, throw an exception
                throw new InvalidCastException();
            }

            return oColor;
        }

        static public LinearGradientBrush GetBrush(Rectangle rcArea, EColorID eColorId)
        {
            LinearGradientBrush oLinearGradientBrush = null;
            // The black end colors are placeholders that InterpolationColors replaces. At 90
            // degrees the gradient runs downward over rcArea, so position 0 is the top edge.
            oLinearGradientBrush = new LinearGradientBrush(rcArea, Color.Black, Color.Black, 90);
            // An ID with no blend makes this indexer throw KeyNotFoundException rather than
            // InvalidCastException.
            oLinearGradientBrush.InterpolationColors = ColorBlendList[eColorId];
            return (oLinearGradientBrush);
        }

        /// <summary>
        /// retrieves the color ID which corresponds to a particular color object
        /// </summary>
        static public uint GetID(Color cLabel)
        {
            foreach (KeyValuePair<EColorID, Color> colorPair in ColorList)
            {
                // ToArgb compares alpha and RGB only, so a named color with the same values also
                // matches. For example, Color.FromArgb(0xEE, 0x1c, 0x25) returns the Red ID, and a
                // color one step off throws.
                if (cLabel.ToArgb() == colorPair.Value.ToArgb())
                {
                    return (uint)colorPair.Key;
                }
            }

            throw new InvalidCastException();
        }
	}
	
}//End of SolviTec namespace
