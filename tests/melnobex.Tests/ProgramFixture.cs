using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

// The tests share the program's settings and its one main form, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PhotoSync.Tests
{
    /// <summary>
    /// Starts the program once for all tests, through its own entry point on a UI thread of its
    /// own, from default settings, and runs code on that UI thread.
    /// </summary>
    public static class ProgramFixture
    {
        private static readonly Lazy<PhotoSync> started = new Lazy<PhotoSync>(Start);

        public static PhotoSync Main { get { return started.Value; } }

        public static void Ui(Action action)
        {
            Main.Invoke(action);
        }

        public static T Ui<T>(Func<T> func)
        {
            return (T)Main.Invoke(func);
        }

        /// <summary>Waits up to the timeout for the condition; true when it came true.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        private static PhotoSync Start()
        {
            string config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            if (File.Exists(config))
                File.Delete(config);
            Properties.Settings.Default.Reload();
            // The single-instance pipe lives in the temporary folder, which the tests keep apart.
            Directory.CreateDirectory(Path.GetTempPath());

            Exception failure = null;
            Thread ui = new Thread(() =>
            {
                try { typeof(PhotoSync).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }); }
                catch (Exception e) { failure = e; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // The instance field, not Instance, which would build the form on this thread.
            FieldInfo instance = typeof(PhotoSync).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            WaitFor(() => failure != null || !ui.IsAlive || (instance.GetValue(null) is PhotoSync form && form.IsHandleCreated), 60000);
            if (failure != null)
                throw failure;
            Assert.True(ui.IsAlive, "the start ended: it handed its arguments to a running instance");
            PhotoSync main = (PhotoSync)instance.GetValue(null);
            // The message loop answers only after Load has run.
            main.Invoke(new Action(() => { }));
            return main;
        }
    }
}
