/*
 * Prints or previews a web page by running a HiddenWebBrowser form configured with the URL and an
 * operation, with Application.Run blocking until that form closes. Printing to a named printer
 * works by temporarily making it the system default through the WScript.Network COM object,
 * printing, and then restoring the previous default.
 */
using System;

using System.Windows.Forms;
using System.Printing;

namespace QuavaRia
{
    public class PrintHelpers
    {
        [STAThread]
        public static void PrintHTMLToDefaultPrinter(string strUrl)
        {
            HiddenWebBrowser wb = new HiddenWebBrowser()
            {
                Url = strUrl,
                Operation = HiddenWebBrowser.WebBrowserOperation.PrintToDefault
            };


            Application.Run(wb);
        }

        [STAThread]
        public static void PrintHTMLToSpecifiedPrinter(string strUrl, string strPrinterName)
        {
            string defaultPrinter = GetDefaultPrinter();

            bool switchDefaultPrinter = false;

            // This is an exact, case-sensitive comparison with the queue's FullName, so a
            // differently written name for the same printer still triggers a switch and restore.
            if (strPrinterName != defaultPrinter)
            {
                SetDefaultPrinter(strPrinterName);
                switchDefaultPrinter = true;
            }

            // This runs synchronously, so the old default is restored only after the print form
            // has closed.
            PrintHTMLToDefaultPrinter(strUrl);

            if (switchDefaultPrinter)
            {
                // restore old default printer
                SetDefaultPrinter(defaultPrinter);
            }

        }


        [STAThread]
        public static void PrintPreviewHTML(string strUrl)
        {
            HiddenWebBrowser wb = new HiddenWebBrowser()
            {
                Url = strUrl,
                Operation = HiddenWebBrowser.WebBrowserOperation.PrintPreview
            };


            Application.Run(wb);
        }

        // sets the default printer by name
        public static void SetDefaultPrinter(string name)
        {
            try
            {
                // This is a late-bound COM call, and any failure here, including a ProgID that
                // cannot be resolved, surfaces as JalraliaException with no inner exception.
                System.Type printerClass = System.Type.GetTypeFromProgID("WScript.Network");
                object net = System.Activator.CreateInstance(printerClass);
                object result = printerClass.InvokeMember("SetDefaultPrinter",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, net, new object[] { name });
            }
            catch (System.Exception)
            {
                string message = "Setting default printer failed.";
                throw new JalraliaException(message);
            }
        }

        public static string GetDefaultPrinter()
        {
            var queue = LocalPrintServer.GetDefaultPrintQueue();
            return queue.FullName;
        }
    }
}
