using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json;

namespace PhotoSync
{
    /// <summary>
    /// The start of the program: the elevated one-shot starts (-setPermissions, -shellExtension),
    /// the hand-over of the arguments to an instance that already runs, and the tray form.
    /// </summary>
    internal static class Program
    {
        private static readonly ILog log = LogManager.GetLogger("Program");

        [STAThread]
        private static void Main(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure();

            if (args.Length >= 2 && args[0] == "-setPermissions")
            {
                new PermissionChecker();
                return;
            }
            if (args.Length >= 2 && args[0] == "-shellExtension")
            {
                if (args[1] == "1")
                    new ContextMenuAdder();
                else
                    new ContextMenuRemover();
                return;
            }

            SingleInstance instance = new SingleInstance("melnobex-" + Environment.UserName);
            if (instance.HandOver(args))
            {
                log.Info("melnobex already runs: arguments handed over");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            PhotoSync main = PhotoSync.Instance;
            main.initialArgs = args.Length > 0 ? args : null;
            if (Array.IndexOf(args, "-openDDOnStartup") >= 0)
                main.openOnStartup = 1;
            else if (Array.IndexOf(args, "-openSettingsOnStartup") >= 0)
                main.openOnStartup = 2;

            // Mono runs the tray icon's finalizer at exit, where it can wait a long time on the X
            // server; disposed here, the icon has no finalizer left to run.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => main.trayIcon.Dispose();

            instance.ArgumentsReceived += (sender, e) =>
                main.BeginInvoke(new Action(() => main.sendFiles(e.Args)));
            instance.Listen();

            Application.Run(main);
        }
    }

    /// <summary>
    /// One running instance per user: a later start hands its arguments, made absolute, over a
    /// named pipe to the first, which raises ArgumentsReceived for each hand-over.
    /// </summary>
    internal class SingleInstance
    {
        private static readonly ILog log = LogManager.GetLogger("SingleInstance");
        private readonly string pipeName;

        public event EventHandler<ArgumentsReceivedEventArgs> ArgumentsReceived;

        public SingleInstance(string pipeName)
        {
            this.pipeName = pipeName;
        }

        /// <summary>Sends the arguments to the running instance; false when none runs.</summary>
        public bool HandOver(string[] args)
        {
            try
            {
                using (NamedPipeClientStream client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(500);
                    byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Absolute(args)));
                    client.Write(data, 0, data.Length);
                    client.Flush();
                }
                return true;
            }
            catch (Exception e)
            {
                log.Debug("No running instance: " + e.Message);
                return false;
            }
        }

        /// <summary>Serves hand-overs on a background thread for as long as the program runs.</summary>
        public void Listen()
        {
            Thread listener = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        using (NamedPipeServerStream server = new NamedPipeServerStream(pipeName, PipeDirection.In))
                        {
                            server.WaitForConnection();
                            string json = new StreamReader(server, Encoding.UTF8).ReadToEnd();
                            string[] received = JsonConvert.DeserializeObject<string[]>(json);
                            if (received != null && ArgumentsReceived != null)
                                ArgumentsReceived(this, new ArgumentsReceivedEventArgs { Args = received });
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Hand-over: " + e.Message);
                        Thread.Sleep(1000);
                    }
                }
            });
            listener.IsBackground = true;
            listener.Start();
        }

        /// <summary>Flags and addresses stay as they are; file paths are made absolute.</summary>
        private static string[] Absolute(string[] args)
        {
            List<string> result = new List<string>();
            foreach (string arg in args)
            {
                bool keep = arg.StartsWith("-") || arg.Contains("://");
                result.Add(keep ? arg : Path.GetFullPath(arg));
            }
            return result.ToArray();
        }
    }
}
