/*
 * Finds printers and their settings through System.Printing and System.Drawing.Printing, and opens
 * the printer driver's own properties dialog through the winspool DocumentProperties call.
 * GetPrintQueue searches the local print server's queues by full name first. If none matches, it
 * falls back to the installed-printer list and connects to the server named in a UNC printer path.
 * The two dialog overloads pass a DEVMODE buffer to native code in different ways. One uses global
 * memory handles taken from PrinterSettings; the other uses a pinned byte array converted from and
 * back to a PrintTicket.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Utilities
{
    public class PrintSettingsHelper
    {
        /// <summary>
        ///     Gets the default print queue (printer) settings
        /// </summary>
        /// <returns>
        ///     default print settings
        /// </returns>
        public static PrintTicket GetDefaultPrintTicket()
        {
            PrintTicket retVal = null;
            // Returns null when there is no default queue. Exceptions from the lookup are not
            // caught here, unlike in GetDefaultPrintQueue.
            PrintQueue pq = LocalPrintServer.GetDefaultPrintQueue();
            if (pq != null)
            {
                retVal = pq.UserPrintTicket;
            }
            return retVal;
        }

        private static PrintQueue GetNetworkPrintQueue(string printerName)
        {
            // No Print Queue found
            PrintQueue pq = null;
            foreach (string p in PrinterSettings.InstalledPrinters)
            {
                // Exact, case-sensitive match against the installed printer names.
                if (p == printerName)
                {
                    var printUri = new Uri(printerName);
                    // Only UNC names are tried, so a matching local-style name leaves the result
                    // null.
                    if (printUri.IsUnc)
                    {
                        try
                        {
                            // Split the printer name to servername and printer name
                            var splits = printerName.Split('\\');
                            string shareName = splits[splits.Length - 1];
                            var serverName = printerName.Replace(shareName, "");
                            serverName = serverName.Remove(serverName.Length - 1);
                            OBLogger.WriteOBLog("PrintSettingsHelper",
                                                "Attempting to printqueue Server:" + serverName + " Printer: " +
                                                shareName, 0);
                            pq = new PrintServer(serverName).GetPrintQueue(shareName);
                        }
                        catch (Exception ex)
                        {
                            OBLogger.WriteOBLog("PrintSettingsHelper",
                                                "Failed to create printqueue for printername:" + printerName + ". Message: " +
                                                ex.Message, 0);
                            // Any failure to reach the server or queue is logged and reported as
                            // no queue.
                            return null;
                        }
                    }
                }
            }
            return pq;
        }

        public static PrintQueue GetPrintQueue(string printerName)
        {
            PrintQueue retval = null;
            var printServer = new LocalPrintServer();

            // First try the locals
            foreach (var p in printServer.GetPrintQueues())
            {
                // FullName must equal the requested name exactly. The first match wins.
                if (p.FullName == printerName)
                {
                    retval = p;
                    break;
                }
            }

            // No Locals.. Searching for Network printers..
            if (retval == null)
            {
                // Only reached when no local queue matched.
                retval = GetNetworkPrintQueue(printerName);
            }

            return retval;
        }

        public static PrintQueue GetDefaultPrintQueue()
        {
            PrintQueue retVal;

            // Only print server and print queue errors are turned into null. Other exceptions
            // still reach the caller.
            try
            {
                retVal = LocalPrintServer.GetDefaultPrintQueue();
            }
            catch (PrintServerException)
            {
                retVal = null;
            }
            catch (PrintQueueException)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        ///     Gets the default print queue (printer) settings
        /// </summary>
        /// <returns>
        ///     default print settings
        /// </returns>
        public static PrinterSettings GetDefaultPrintSettings()
        {
            PrinterSettings retVal = null;
            PrintQueue pq = LocalPrintServer.GetDefaultPrintQueue();
            if (pq != null)
            {
                // A fresh PrinterSettings whose only change is the printer name, so every other
                // setting keeps its PrinterSettings default.
                retVal = new PrinterSettings();
                retVal.PrinterName = pq.FullName;
            }
            return retVal;
        }

        /// <summary>
        /// DocumentProperties returns the DEVMODE size when fMode is 0. When it shows the dialog,
        /// it returns 1 (IDOK) on confirmation.
        /// </summary>
        [DllImport("winspool.Drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DocumentProperties(IntPtr hwnd,
                                                     IntPtr hPrinter,
                                                     [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
                                                     IntPtr pDevModeOutput,
                                                     IntPtr pDevModeInput,
                                                     int fMode);

        /// <summary>
        /// GlobalLock and GlobalUnlock turn the HDEVMODE handle from PrinterSettings into a usable
        /// pointer and release it afterwards.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);

        public static void OpenPrinterPropertiesDialog(PrinterSettings printerSettings, Window ownerWindow)
        {
            // Make Window handle
            var windowInteropHelper = new WindowInteropHelper(ownerWindow);
            IntPtr hwnd = windowInteropHelper.Handle;

            // Get Hdevmode from PrinterSettings and lock it to get pointer
            IntPtr hDevMode = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);
            // The pointer stays valid only until GlobalUnlock below, so it must stay locked
            // through the native calls that read it.
            IntPtr pDevMode = GlobalLock(hDevMode);

            // Get size of DEVMODE and allocate memory and get pointer
            int sizeNeeded = DocumentProperties(hwnd, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero,
                                                pDevMode, 0);
            IntPtr hDevMode2 = Marshal.AllocHGlobal(sizeNeeded);

            // Mode 14 combines DM_IN_BUFFER, DM_IN_PROMPT and DM_OUT_BUFFER. The dialog starts
            // from pDevMode and the edited result is written into hDevMode2. The return value is
            // not checked.
            DocumentProperties(hwnd, IntPtr.Zero, printerSettings.PrinterName, hDevMode2, pDevMode, 14);

            GlobalUnlock(hDevMode);

            // Both the printer settings and their default page settings take the edited DEVMODE,
            // so page setup matches what was picked in the dialog.
            printerSettings.SetHdevmode(hDevMode2);
            printerSettings.DefaultPageSettings.SetHdevmode(hDevMode2);

            // The handle from GetHdevmode belongs to the caller and is freed here with GlobalFree.
            // The buffer from AllocHGlobal is freed separately.
            GlobalFree(hDevMode);
            Marshal.FreeHGlobal(hDevMode2);
        }

        public static PrintTicket OpenPrinterPropertiesDialog(PrintQueue printQueue, PrintTicket printTicket, Window ownerWindow)
        {
            // The ticket passed in is returned unchanged when either argument is null or the
            // dialog does not return 1.
            PrintTicket retVal = printTicket;

            if(printTicket != null && printQueue != null)
            {
                string strPrinterName = printQueue.FullName;

                // Converter between ticket and DEVMODE
                var ptc = new PrintTicketConverter(strPrinterName, printQueue.ClientPrintSchemaVersion);

                IntPtr hwnd = new WindowInteropHelper(ownerWindow).Handle;

                // PrintTicket to DEVMODE
                byte[] bDevMode = ptc.ConvertPrintTicketToDevMode(printTicket,
                                                                  BaseDevModeType.UserDefault);

                // Get pointer
                GCHandle hDevMode = GCHandle.Alloc(bDevMode, GCHandleType.Pinned);
                IntPtr iDevMode = hDevMode.AddrOfPinnedObject(); // pointer

                // Change DEVMODE
                // For detail, see help of DocumentProperties API
                if(DocumentProperties(hwnd, IntPtr.Zero, strPrinterName, iDevMode, iDevMode, 14) == 1) // 14 = DM_IN_BUFFER (=8)  | DM_OUT_BUFFER (=2)
                    retVal = ptc.ConvertDevModeToPrintTicket(bDevMode); // DEVMODE to PrintTicket

                // Release handle
                hDevMode.Free();
            }
            return retVal;
        }

        public static IList<string> GetAvailablePrinterNames()
        {
            IList<string> retVal = new List<string>();

            foreach (string s in PrinterSettings.InstalledPrinters)
            {
                retVal.Add(s);
            }

            // The queue list is only consulted when the installed-printer list is empty, so the
            // two sources are never merged.
            if (retVal.Count == 0) // DS 6304 - if 'PrinterSettings' returns nothing, try 'PrintQueue' (this now supports network printers. Sometimes PrinterSettings returns nothing (but PrintQueue returns data) even when you have printers (hence, DS 6304!)
            {
                var printServer = new LocalPrintServer();

                // First try the locals
                foreach (var p in printServer.GetPrintQueues())
                {
                    retVal.Add(p.FullName);
                }
            }

            return retVal;
        }
    }
}
