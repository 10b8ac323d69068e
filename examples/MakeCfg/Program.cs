// Makes a .cfg file for the ChangeSender add-in with the admin config library:
//   MakeCfg <file.cfg> <name> <address> [<name> <address> ...]
// The profiles come from the command line; the restrictions are set in the dialog that Edit() opens.
using System;
using ChangeSender;
using ChangeSenderAdminConfig;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length < 3 || args.Length % 2 == 0)
        {
            Console.Error.WriteLine("usage: MakeCfg <file.cfg> <name> <address> [<name> <address> ...]");
            return 2;
        }
        cChangeSenderAdminConfig config = new cChangeSenderAdminConfig();
        for (int i = 1; i < args.Length; i += 2)
            config.Mailprofiles.Add(new cMailprofile { decorative_name = args[i], emailaddress = args[i + 1] });
        config.default_email = args[2];
        if (!config.Edit()) return 1;
        config.Export_to_Cfg(args[0]);
        Console.WriteLine("written: " + args[0]);
        return 0;
    }
}
