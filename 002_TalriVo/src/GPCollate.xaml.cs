/*
 * Loads the on and off images for a collate toggle as BitmapImage objects when the control is
 * constructed. Both images come from pack URIs pointing into the GPPresentation assembly. If
 * loading fails, the exception is logged and swallowed, so construction still completes, but a
 * failure leaves the bitmap being built, and any after it, unusable or null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace TalriVo
{
    /// <summary>
    /// Interaction logic for GPCollate.xaml
    /// </summary>
    public sealed partial class GPCollate : UserControl
    {
        #region GLOBAL_VARIABLE_DECLARATION_AND_DEFINING_REGION
               
        private BitmapImage _CollateOn;        
        private BitmapImage _CollateOff;
        
        /// <summary>
        /// The pack URI form "application:,,,/Assembly;Component/path" refers to a resource
        /// compiled into the named referenced assembly.
        /// </summary>
        private System.Uri _UriCollateOn       = new System.Uri("Pack://application:,,,/GPPresentation;Component/Images/collate-on.png");
        private System.Uri _UriCollateOff      = new System.Uri("Pack://application:,,,/GPPresentation;Component/Images/collate-off.png");
        #endregion /*GLOBAL VARIABLE DECLARATION AND DEFINING REGION*/
        #region GLOBAL_FUNCTION_DECLARATION_AND_DEFINING_REGION

        
        /* ***************************************************************************
       * 
       * Function Name: CreateBitmaps();
       * 
       * Description: This method create all needed bmps for filter display and granularity
       * Creating Bitmaps from the collate on and off image files
       *
       **************************************************************************** */
        private void CreateBitmaps()
        {
            try
            {
                // A BitmapImage only accepts UriSource and its other settings between BeginInit
                // and EndInit. EndInit is the point where the image source is applied.
                this._CollateOn = new System.Windows.Media.Imaging.BitmapImage();
                this._CollateOn.BeginInit();
                this._CollateOn.UriSource = this._UriCollateOn;
                this._CollateOn.EndInit();

                this._CollateOff = new System.Windows.Media.Imaging.BitmapImage();
                this._CollateOff.BeginInit();
                this._CollateOff.UriSource = this._UriCollateOff;
                this._CollateOff.EndInit();
             

            }
            catch (Exception createOffExp)
            {
                
                // The log entry includes the full exception text from ToString, including the
                // stack trace, after a fixed prefix.
                MIREVO.GPResult.LogException("chkCollate_Loaded(...) :- " + createOffExp.ToString());
            }

        }
        #endregion   /*GLOBAL FUNCTION DECLARATION AND DEFINING REGION*/
        public GPCollate()
        {
            InitializeComponent();
            // The bitmaps are built once for each control instance, right after the XAML tree is
            // created.
            CreateBitmaps();
        }
    }
}
