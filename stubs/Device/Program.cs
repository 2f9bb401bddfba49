// Stand-in for the Android platform: the device's command line. Launches the app, prints the screen, then
// reads one command a line from standard input and prints the screen after each.
using System;
using System.IO;
using System.Linq;

namespace Device
{
    static class Program
    {
        const string Usage = "usage: Device.exe [--dir DIR] [--timeout MS] [--rows N] [--loop-ms MS] APP.dll\n" +
            "commands: type ID TEXT | tap ID | item ID N | tapin ID N CHILDID | scroll ID N | menu [ID] |\n" +
            "          dialog TEXT|N | back | key NAME | swipe left|right | pick [PATH] | start ACTIVITY [k=v ...] | wait MS | screen | quit";

        static int Main(string[] args)
        {
            string dir = Environment.GetEnvironmentVariable("DEVICE_DIR") ?? "device", app = null;
            int timeout = 15000, rows = 10, loop = 2000;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--dir" && i + 1 < args.Length) dir = args[++i];
                else if (args[i] == "--timeout" && i + 1 < args.Length) timeout = int.Parse(args[++i]);
                else if (args[i] == "--rows" && i + 1 < args.Length) rows = int.Parse(args[++i]);
                else if (args[i] == "--loop-ms" && i + 1 < args.Length) loop = int.Parse(args[++i]);
                else if (args[i].StartsWith("-")) { Console.Error.WriteLine(Usage); return 2; }
                else app = args[i];
            }
            if (app == null) { Console.Error.WriteLine(Usage); return 2; }
            dir = Path.GetFullPath(dir);

            var phone = new Phone(app, dir) { TimeoutMs = timeout, ListRows = rows, LoopMs = loop };
            Console.Write(phone.Start());
            string line;
            // Lines are read on their own thread, so the phone's UI queue keeps running while no command comes.
            var lines = new System.Collections.Concurrent.BlockingCollection<string>();
            new System.Threading.Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            while (!phone.Exited && (line = Next(phone, lines)) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Console.WriteLine();
                Console.WriteLine("> " + line);
                Console.Write(phone.Do(line));
            }
            Console.Out.Flush();
            // Android ends an app's process without running finalizers; Mono's exit would wait 40 s for the finalizer
            // thread, which the web-image loader's finalizer blocks by joining its thread (still waiting for work).
            _exit(0);
            return 0;
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern void _exit(int status);

        static string Next(Phone phone, System.Collections.Concurrent.BlockingCollection<string> lines)
        {
            string line;
            while (!lines.TryTake(out line, 20)) { if (lines.IsCompleted) return null; phone.Pump(); }
            return line;
        }
    }
}
