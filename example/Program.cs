/*
 * Runs one library call chosen by the first command-line argument and prints its result. The
 * second argument defaults to an empty string, and the Length checks mean a short argument array
 * never throws. DeviceID and MachineInfo are called statically, while ipinfo, userinfo and
 * register go through the one NspEngine made up front. The process returns 0 once a known verb's
 * case has finished, and 1 after printing the usage line.
 */
using System;
using Evvitor.PCCarer.Client.Framework.Nsp;

namespace Evvitor.PCCarer.Client.Framework.Nsp.Example
{
    /// <summary>
    /// Starts one of the library's jobs: the first argument names it, the second is its input,
    /// and what the call gives back is printed.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            string command = args.Length > 0 ? args[0] : string.Empty;
            string argument = args.Length > 1 ? args[1] : string.Empty;
            // The engine is created whatever the command, although only the ipinfo, userinfo and
            // register cases use it.
            NspEngine engine = new NspEngine();
            switch (command)
            {
                case "psn":
                    Console.WriteLine(DeviceID.GetPsn());
                    break;
                case "setpsn":
                    Console.WriteLine(DeviceID.SetPSN(argument));
                    break;
                case "setcachepsn":
                    Console.WriteLine(DeviceID.SetCachePsn(argument));
                    break;
                case "setautoflag":
                    // This case prints nothing, so whether the flag was stored shows only in a
                    // later autoflags run.
                    DeviceID.SetAutoFlag(argument);
                    break;
                case "autoflags":
                    // Each flag goes on its own line, and an empty flag list prints nothing at
                    // all.
                    foreach (string flag in DeviceID.GetAutoFlags())
                    {
                        Console.WriteLine(flag);
                    }
                    break;
                case "deleteautoflags":
                    Console.WriteLine(DeviceID.DeleteAutoFlags());
                    break;
                case "uuid":
                    Console.WriteLine(DeviceID.GetUUID());
                    break;
                case "pcname":
                    Console.WriteLine(DeviceID.GetPCName());
                    break;
                case "productversion":
                    Console.WriteLine(DeviceID.GetProductVersion());
                    break;
                case "pnlist":
                    Console.WriteLine(DeviceID.GetPNList());
                    break;
                case "ipinfo":
                    IpInfo ipInfo;
                    // The result code comes first, then the out value's parts joined with '|' in
                    // province, city, county order, for example A|B|C.
                    Console.WriteLine(engine.GetIPInfo(out ipInfo));
                    Console.WriteLine(ipInfo.Province + "|" + ipInfo.City + "|" + ipInfo.County);
                    break;
                case "userinfo":
                    UserDetail user;
                    Console.WriteLine(engine.GetUserInfo(out user));
                    Console.WriteLine(user.ToString());
                    break;
                case "register":
                    // The argument is the same text form that UserDetail.ToString prints for
                    // userinfo, so a printed record can be passed back here.
                    UserDetail detail = new UserDetail();
                    detail.FromString(argument);
                    Console.WriteLine(engine.RegisterUser(detail));
                    break;
                case "machineinfo":
                    // The argument may be empty, since the usage line marks SN as optional.
                    Console.WriteLine(MachineInfo.GetMachineInfo(argument));
                    break;
                default:
                    // Any unknown or missing verb ends here: the usage line is printed and 1 is
                    // returned.
                    Console.WriteLine("commands: psn, setpsn SN, setcachepsn SN, setautoflag TEXT, autoflags, deleteautoflags,"
                        + " uuid, pcname, productversion, pnlist, ipinfo, userinfo, register TEXT, machineinfo [SN]");
                    return 1;
            }
            return 0;
        }
    }
}
