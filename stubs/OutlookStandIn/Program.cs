// Stand-in Outlook: the program. "--register <dll>" / "--unregister <dll>" do regasm's part; otherwise
// it loads the registered add-ins and shows the main window, with the mailbox given by "--mailbox <folder>".
using System;
using System.IO;
using OutlookStandIn;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 2 && (args[0] == "--register" || args[0] == "--unregister"))
        {
            AddinHost.Register(Path.GetFullPath(args[1]), args[0] == "--unregister");
            return 0;
        }
        string mailbox = args.Length == 2 && args[0] == "--mailbox" ? args[1] : null;
        System.Windows.Forms.Application.EnableVisualStyles();
        Microsoft.Office.Interop.Outlook.Application app = new Microsoft.Office.Interop.Outlook.Application(mailbox);
        app.Addins.LoadRegistered();
        System.Windows.Forms.Application.Run(app.OpenExplorer());
        app.Addins.Shutdown();
        return 0;
    }
}
