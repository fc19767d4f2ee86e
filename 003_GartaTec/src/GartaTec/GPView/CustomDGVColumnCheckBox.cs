/*
 * A check-box column whose cell template getter returns a new DGVCheckBoxCell on every read.
 */
using System.Windows.Forms;

namespace GartaTec.GPView
{
    internal class CustomDGVColumnCheckBox : DataGridViewCheckBoxColumn
    {
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return new DGVCheckBoxCell();
            }
        }
    }
}
