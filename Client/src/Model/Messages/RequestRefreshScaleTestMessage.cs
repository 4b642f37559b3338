/*
 * Creating this message has side effects. The constructor clears the main window's Topmost flag
 * and then, on a thread-pool task, starts ScaleTest.exe from a ScaleTest folder beside the entry
 * assembly. It waits for that process to become idle and brings its main window to the foreground.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using TinyMessenger;

namespace Client.Model.Messages
{
    public class RequestRefreshScaleTestMessage : ITinyMessage
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        
        public RequestRefreshScaleTestMessage()
        {
            Sender = null;
            // Uses Application.Current.MainWindow, so construction must happen on the UI thread.
            // Clearing Topmost keeps the main window from staying above the started window.
            System.Windows.Application.Current.MainWindow.Topmost = false;
            System.Threading.Tasks.Task.Run(() => 
            {
                try
                {
                    // Any failure in starting or focusing the process is shown in a message box
                    // from the background task instead of thrown, so it never reaches the code
                    // that created the message.
                    var scaleTestPath =
                        Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\ScaleTest\\ScaleTest.exe";
                    var testApp = Process.Start(scaleTestPath);
                    testApp.WaitForInputIdle();
                    SetForegroundWindow(testApp.MainWindowHandle);
                }
                catch (Exception e)
                {
                    MessageBox.Show($"Run ScaleTest Error: {e.Message}");
                }
            });
        }
        
        public object Sender { get; }
    }
}
