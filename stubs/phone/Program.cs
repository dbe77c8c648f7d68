using System;
using System.Threading;

namespace PhoneStandIn
{
    /// <summary>phone.exe &lt;port&gt; &lt;folder&gt; [--photokit]: serves until Ctrl+C.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono phone.exe <port> <folder> [--photokit]");
                return 2;
            }
            int port = int.Parse(args[0]);
            Phone phone = new Phone(port, args[1], Array.IndexOf(args, "--photokit") >= 0, "Phone " + port);
            phone.Start();
            Console.WriteLine("Phone {0} serves on 127.0.0.1:{0}, storing into {1}", port, args[1]);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            phone.Stop();
            return 0;
        }
    }
}
