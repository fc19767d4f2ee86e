/*
 * Plain data holder for one gradient stop: an offset that starts at 0 and a color kept as an
 * unparsed string that stays null until set.
 */
using System;
namespace MIREVO
{
    public class GPFPGradientStop
    {
        Double m_offset = 0.0f;
        string m_color = null;
        public string Color
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color = value;
            }
        }
        public Double Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                m_offset = value;
            }
        }
    }
}
