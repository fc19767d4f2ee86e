/*
 * Sends files by Simple MAPI so that the user's mail program opens its new-mail window with the
 * subject, the body and the attachments already filled in. Callers first queue paths with
 * AddAttachment and then call SendMailPopup. SendMailPopup writes one MapiFileDesc for each path
 * into a single unmanaged block, passes the block to MAPISendMail, and frees the block again
 * whether the call succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MIREVO;

namespace GPPreviewCode
{
    /// <summary>
    /// Mails files through Simple MAPI (the user's mail program, a host): the program's new-mail
    /// window opens with the attachments.
    /// </summary>
    class GPMAPI
    {
        /// <summary>
        /// MAPI_LOGON_UI lets the mail program ask for a logon, and MAPI_DIALOG shows the message
        /// window for the user to edit and send.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        /// <summary>
        /// Fields stay in Simple MAPI's order, and their strings are marshalled as ANSI.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public int flFlags;
            public IntPtr lpOriginator;
            public int nRecipCount;
            public IntPtr lpRecips;
            public int nFileCount;
            public IntPtr lpFiles;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            /// <summary>
            /// -1 keeps MAPI from placing the attachment at a position in the note text.
            /// </summary>
            public int nPosition = -1;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);

        /// <summary>
        /// The list is never cleared, so a second SendMailPopup attaches the same files again.
        /// </summary>
        private readonly List<string> _attachments = new List<string>();

        public void AddAttachment(string strFilePath)
        {
            _attachments.Add(strFilePath);
        }

        public GPResult SendMailPopup(string strSubject, string strBody)
        {
            MapiMessage message = new MapiMessage();
            message.lpszSubject = strSubject;
            message.lpszNoteText = strBody;
            int nFileDescSize = Marshal.SizeOf(typeof(MapiFileDesc));
            message.nFileCount = _attachments.Count;
            // lpFiles points at this block, where the file descriptors lie back to back.
            message.lpFiles = Marshal.AllocHGlobal(nFileDescSize * _attachments.Count);
            try
            {
                for (int i = 0; i < _attachments.Count; i++)
                {
                    MapiFileDesc fileDesc = new MapiFileDesc();
                    fileDesc.lpszPathName = _attachments[i];
                    fileDesc.lpszFileName = System.IO.Path.GetFileName(_attachments[i]);
                    // Entry i starts i * nFileDescSize bytes into the block; false, because the
                    // fresh block holds no old strings to free.
                    Marshal.StructureToPtr(fileDesc, (IntPtr)(message.lpFiles.ToInt64() + (i * nFileDescSize)), false);
                }
                int nError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                // Zero means success; any other code is passed back in the message with E_FAIL.
                return new GPResult((0 == nError) ? string.Empty : "MAPISendMail(...) failed: " + nError, (0 == nError) ? GPResult.S_OK : GPResult.E_FAIL);
            }
            finally
            {
                for (int i = 0; i < _attachments.Count; i++)
                {
                    // This frees the ANSI strings that StructureToPtr allocated for each entry,
                    // before the block itself is freed.
                    Marshal.DestroyStructure((IntPtr)(message.lpFiles.ToInt64() + (i * nFileDescSize)), typeof(MapiFileDesc));
                }
                Marshal.FreeHGlobal(message.lpFiles);
            }
        }
    }
}
