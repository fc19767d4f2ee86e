/*
 * Loads the help user control's XAML-defined content; any exception from InitializeComponent is
 * caught, so construction completes even when the markup fails to load.
 */
using System;
using System.Windows.Controls;
using MIREVO;

namespace TalriVo
{
    public sealed partial class HelpControl : UserControl
    {
        public HelpControl()
        {
            GPResult gpResult = new GPResult();
            try
            {
                InitializeComponent();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = " HelpControl() (...) :- " + ex.Message;
            }
        }
    }
}
