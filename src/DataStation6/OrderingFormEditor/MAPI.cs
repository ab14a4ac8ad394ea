/*
 * Collects recipients and attachments in two managed lists and only in SendMailPopup copies them
 * into unmanaged arrays of the layouts MAPISendMail expects, makes the call and frees those arrays
 * again whatever the call does. The lists stay filled after a send, so calling SendMailPopup twice
 * on one instance repeats the same recipients and attachments. A non-zero MAPI result is stored in
 * LastError and then thrown as an InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace OrderingFormEditor
{
    /// <summary>
    /// Simple MAPI wrapper: gathers recipients and attachments, then hands the message to the
    /// user's mail program through MAPISendMail in mapi32.dll.
    /// </summary>
    public class MAPI
    {
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_LOGON_UI = 0x00000001;
        /// <summary>
        /// Combined in SendMailPopup as 0x9: the mail program may show its logon prompt, and the
        /// message is shown for editing instead of being sent straight away.
        /// </summary>
        private const int MAPI_DIALOG = 0x00000008;

        private readonly List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
        private readonly List<MapiFileDesc> attachments = new List<MapiFileDesc>();

        public int LastError { get; private set; }

        public bool AddRecipientTo(string email)
        {
            return AddRecipient(email, MAPI_TO);
        }

        public bool AddRecipientCC(string email)
        {
            return AddRecipient(email, MAPI_CC);
        }

        public void AddAttachment(string strAttachmentFileName)
        {
            // -1: the mail program places the attachment itself
            attachments.Add(new MapiFileDesc { nPosition = -1, lpszPathName = strAttachmentFileName, lpszFileName = Path.GetFileName(strAttachmentFileName) });
        }

        /// <summary>
        /// Opens the mail program's new-message window with the message; the user sends it from there.
        /// </summary>
        public int SendMailPopup(string strSubject, string strBody)
        {
            MapiMessage message = new MapiMessage { lpszSubject = strSubject, lpszNoteText = strBody };
            message.nRecipCount = recipients.Count;
            message.lpRecips = ToNativeArray(recipients);
            message.nFileCount = attachments.Count;
            message.lpFiles = ToNativeArray(attachments);
            try
            {
                // Zero session and zero parent window: MAPISendMail opens its own session for this
                // one call.
                LastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                // Freed in finally so the marshalled strings and blocks are released even if the
                // call throws, for example when mapi32.dll cannot be loaded.
                FreeNativeArray<MapiRecipDesc>(message.lpRecips, recipients.Count);
                FreeNativeArray<MapiFileDesc>(message.lpFiles, attachments.Count);
            }
            if (LastError != SUCCESS_SUCCESS)
            {
                throw new InvalidOperationException("MAPISendMail failed with code " + LastError);
            }
            // Reached only on success, so the value returned is always 0.
            return LastError;
        }

        private bool AddRecipient(string email, int recipientClass)
        {
            // an address the address book need not know: "SMTP:" and the e-mail address
            recipients.Add(new MapiRecipDesc { ulRecipClass = recipientClass, lpszName = email, lpszAddress = "SMTP:" + email });
            // Always true; nothing about the address is checked.
            return true;
        }

        /// <summary>
        /// Lays the items end to end in one unmanaged block, item i at offset i times the
        /// marshalled size, so the third item starts at 2 × size; an empty list gives a null
        /// pointer, which MAPI reads together with a count of zero.
        /// </summary>
        private static IntPtr ToNativeArray<T>(List<T> items)
        {
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }
            int size = Marshal.SizeOf(typeof(T));
            IntPtr array = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                // false because the block is fresh and holds no earlier structures whose strings
                // would need freeing.
                Marshal.StructureToPtr(items[i], array + i * size, false);
            }
            return array;
        }

        private static void FreeNativeArray<T>(IntPtr array, int count)
        {
            if (array == IntPtr.Zero)
            {
                return;
            }
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
            {
                // Frees the ANSI strings StructureToPtr allocated for each item before the block
                // itself; count must match the number of items written.
                Marshal.DestroyStructure(array + i * size, typeof(T));
            }
            Marshal.FreeHGlobal(array);
        }

        [DllImport("mapi32.dll", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);

        /// <summary>
        /// Field order and types follow the native MAPI structure, which the sequential layout
        /// reproduces; reordering the fields breaks the call.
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
        private class MapiRecipDesc
        {
            public int ulReserved;
            public int ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public int ulEIDSize;
            public IntPtr lpEntryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int ulReserved;
            public int flFlags;
            public int nPosition;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }
    }
}
