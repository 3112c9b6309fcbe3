// Stand-in for the one piece of Windows Forms that Program.cs calls: Windows Forms does not
// exist for .NET on Linux. MessageBox.Show writes its caption and text to standard error;
// Application.Exit does nothing more than let the run end.
namespace System.Windows.Forms
{
    public enum MessageBoxButtons { OK }

    public enum MessageBoxIcon { Error }

    public static class MessageBox
    {
        public static void Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Console.Error.WriteLine(caption + ": " + text);
        }
    }

    public static class Application
    {
        public static void Exit() { }
    }
}
