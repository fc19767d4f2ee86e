/*
 * A text box column whose cell template getter builds a new CustomDVGTextBoxColumn instance on
 * every read.
 */
using System.Windows.Forms;

namespace GartaTec.GPView
{
    internal class CustomDGVTextBoxColumn : DataGridViewTextBoxColumn
    {
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return new CustomDVGTextBoxColumn();
            }
        }
    }
}
