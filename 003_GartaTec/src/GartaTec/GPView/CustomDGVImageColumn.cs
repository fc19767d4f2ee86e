/*
 * An image column whose cell template getter returns a new CustomDGVImageCell on every read.
 */
using System.Windows.Forms;

namespace GartaTec.GPView
{
    public class CustomDGVImageColumn : DataGridViewImageColumn
    {
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return new CustomDGVImageCell();
            }
        }
    }
}
