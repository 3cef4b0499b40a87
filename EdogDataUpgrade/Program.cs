/*
 * Picks one of three transfers from its two arguments, starts it on a DataAccess, then polls flag
 * and current_index until the transfer ends; bad arguments give exit code 2.
 */
using System;
using System.IO;
using System.Threading;
using HIDLibrary;

namespace EdogDataUpgrade
{
    static class Program
    {
        /// <summary>
        /// Runs one transfer and prints its progress until flag reaches 100 (exit 0) or -1 (exit 1).
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            DataAccess da = new DataAccess();
            int cmd;
            // read is tested first and takes an output path, which need not exist; the other two
            // forms require an existing input file.
            if (args.Length == 2 && args[0] == "read")
            {
                da.ReadUserData(args[1]);
            }
            else if (args.Length == 2 && args[0] == "mcu" && File.Exists(args[1]))
            {
                da.SWITCH_MCU_UPDATE();
                // Waits for the unit under the update IDs, as FrmMain3's program update does.
                int i;
                // At most 2000 checks with a 1 ms sleep each, so at least about two seconds pass
                // before giving up.
                for (i = 0; i < 2000 && HidDevices.Enumerate(1046, 41750).Length < 1; i++)
                {
                    Thread.Sleep(1);
                }
                // i is 2000 only when no check found the unit.
                if (i == 2000)
                {
                    Console.Error.WriteLine("切换模式未成功！");
                    return 1;
                }
                da.UpdateAPdata(args[1]);
            }
            else if (args.Length == 2 && File.Exists(args[0]) && int.TryParse(args[1], out cmd))
            {
                da.UpdateAPdata(args[0], cmd);
            }
            else
            {
                Console.Error.WriteLine("usage: EdogDataUpgrade.exe <file> <command> | mcu <file> | read <file>");
                return 2;
            }
            while (da.flag < 100 && da.flag > -1)
            {
                Console.WriteLine(da.current_index + "%");
                Thread.Sleep(400);
            }
            return da.flag == 100 ? 0 : 1;
        }
    }
}
