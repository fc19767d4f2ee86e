/*
 * A Button subclass that holds an XPS document in a property backed by a plain field, with no
 * other behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    public class FilterControl : Button
    {
        System.Windows.Xps.Packaging.XpsDocument xpsDocument;
        public System.Windows.Xps.Packaging.XpsDocument CurrentXpsDocument
        {
            get { return xpsDocument; }
            set { xpsDocument = value; }
        }
    }
}
