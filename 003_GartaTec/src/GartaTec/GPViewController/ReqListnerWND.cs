using System;
using System.Windows.Forms;
using MIREVO;

namespace GartaTec.GPViewController
{
    /// <summary>
    /// The hidden window, titled "GP_CONFIGAPP_TITLE_" + user SID, that other programs of the
    /// same user find and send requests to; it hands each request on to the settings window.
    /// A Control that is never shown (Mono's WinForms destroys only Control handles).
    /// </summary>
    public class ReqListnerWND : Control
    {
        private readonly IntPtr m_hWndTarget;

        private ReqListnerWND(IntPtr hWndTarget)
        {
            m_hWndTarget = hWndTarget;
        }

        public static GPResult Create(IntPtr hWndTarget, out ReqListnerWND reqListnerWND)
        {
            GPResult hr = new GPResult();
            reqListnerWND = null;
            try
            {
                ReqListnerWND listener = new ReqListnerWND(hWndTarget);
                listener.Visible = false;
                listener.Text = "GP_CONFIGAPP_TITLE_" + ConfigApp.UserSID;
                listener.CreateHandle();
                reqListnerWND = listener;
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "ReqListnerWND::Create(...) :- " + e.ToString();
            }
            return hr;
        }

        protected override void WndProc(ref Message msg)
        {
            switch ((uint)msg.Msg)
            {
                case ConfigApp.WM_CA_SHOWUI:
                case ConfigApp.WM_CA_DATA_CHANGE_NOTIFICATION:
                case ConfigApp.WM_CA_REQUEST_MODE_NOTIFICATION:
                case ConfigApp.WM_CA_WELCOME_SCREEN_SHOWN_NOTIFICATION:
                case (uint)EConfigMessages.WM_COPYDATA:
                    msg.Result = NativeMethods.SendMessage(m_hWndTarget, (uint)msg.Msg, msg.WParam, msg.LParam);
                    break;
                default:
                    base.WndProc(ref msg);
                    break;
            }
        }
    }
}
