using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace PhotoSync.Tests
{
    /// <summary>Folders, files, ports, settings and private controls for the send tests.</summary>
    internal static class SendKit
    {
        public static string NewFolder(params string[] parts)
        {
            // A new GUID folder on each call keeps one test from seeing another test's files, and
            // CreateDirectory also makes any missing parents.
            string dir = Path.Combine("/tmp/melnobex-tests/send", Guid.NewGuid().ToString("N"), Path.Combine(parts));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A file of random bytes; with a date, created and last written then (Mono's creation time follows it).</summary>
        public static string NewFile(string dir, string name, int size = 50000, DateTime? date = null)
        {
            byte[] data = new byte[size];
            // The seed is the name's hash, so within a run the same name always gives the same
            // bytes.
            new Random(name.GetHashCode()).NextBytes(data);
            string path = Path.Combine(dir, name);
            // This makes any subfolder in the name, such as Trip for "Trip/d.jpg".
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            if (date != null)
            {
                File.SetCreationTime(path, date.Value);
                File.SetLastWriteTime(path, date.Value);
            }
            return path;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 asks the system for any free port, and this reads back the port it chose
            // before the listener is released.
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Sends as they come, unresized, with no resume prompt and no saved devices.</summary>
        public static void SendSettings(int fileSort, bool manualMode)
        {
            // The program's start reloads the settings, so it comes first.
            ProgramFixture.Main.ToString();
            // All seven values are overwritten on every call, so a test starts from the same state
            // whatever an earlier test left.
            Properties.Settings.Default.fileSort = fileSort;
            Properties.Settings.Default.transferModeManual = manualMode;
            Properties.Settings.Default.manualIP = "";
            Properties.Settings.Default.manuallyAdded = "[]";
            Properties.Settings.Default.resizeImages = 0;
            Properties.Settings.Default.checkResume = false;
            Properties.Settings.Default.uploadFiles = "[]";
        }

        public static T Get<T>(object form, string field)
        {
            // Only non-public instance fields are found, and a wrong name makes GetValue throw on
            // the null FieldInfo.
            return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }

    /// <summary>
    /// A device that opens and closes every transfer and answers each upload with the given status
    /// and body, once Answer is set; it counts the uploads.
    /// </summary>
    internal class AnsweringDevice : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Field initializers run before the constructor body, so the prefix below already has the
        /// port.
        /// </summary>
        public readonly int Port = SendKit.FreePort();
        /// <summary>
        /// The listener thread increments this with Interlocked while the test reads it.
        /// </summary>
        public int Uploads;
        /// <summary>
        /// It starts set, so uploads are answered at once until a test calls Reset.
        /// </summary>
        public readonly ManualResetEvent Answer = new ManualResetEvent(true);

        public AnsweringDevice(int status, string body)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    context.Request.InputStream.CopyTo(Stream.Null);
                    // Paths ending in Transfer (opening or closing) get 200 "OK", and every other
                    // path counts as an upload.
                    bool upload = !context.Request.Url.AbsolutePath.EndsWith("Transfer");
                    if (upload)
                    {
                        Interlocked.Increment(ref Uploads);
                        // Requests are served one at a time on this thread, so a held upload also
                        // delays every later request.
                        Answer.WaitOne();
                    }
                    byte[] answer = Encoding.UTF8.GetBytes(upload ? body : "OK");
                    context.Response.StatusCode = upload ? status : 200;
                    // The sender may have given up waiting.
                    try { context.Response.OutputStream.Write(answer, 0, answer.Length); context.Response.Close(); } catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Answer.Set();
            listener.Close();
        }
    }
}

namespace PhotoSync.Tests
{
    /// <summary>
    /// A device saved as added by hand: it answers /alive at once, and its one album only once
    /// Release is called.
    /// </summary>
    internal class HeldDevice : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ManualResetEvent released = new ManualResetEvent(false);
        public readonly int Port = SendKit.FreePort();
        public readonly string Name = "Device " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public HeldDevice()
        {
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    // Each request runs on the pool, so /alive is still answered while album
                    // requests wait on released.
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        context.Request.InputStream.CopyTo(Stream.Null);
                        bool alive = context.Request.Url.AbsolutePath == "/alive";
                        if (!alive)
                            released.WaitOne();
                        byte[] answer = Encoding.UTF8.GetBytes(alive ? "{\"system\":\"iOS\",\"devicetype\":\"iPhone\",\"servicename\":\"" + Name + "\"}"
                            : "[{\"id\":\"1\",\"name\":\"" + Name + " album\",\"roll\":1}]");
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    });
                }
            }) { IsBackground = true }.Start();
        }

        public string Saved
        {
            // This is one entry of the manuallyAdded JSON array that the tests build.
            get { return "{\"address\":\"127.0.0.1\",\"port\":" + Port + "}"; }
        }

        public void Release()
        {
            released.Set();
        }

        public void Dispose()
        {
            // Setting released lets any held album request write its answer instead of blocking a
            // pool thread for good.
            released.Set();
            listener.Close();
        }
    }
}
