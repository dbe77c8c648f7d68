/*
 * Runs a fresh Worker for each test on a free loopback port and writes HTTP/1.1 requests by hand.
 * This keeps the header text, Expect: 100-continue, and the splitting of bodies into separate
 * writes under the test's control. The constructor swaps the shared receive folder list for two
 * folders under a temporary root and starts DoWork on a thread. Dispose stops and joins that
 * thread, puts the program's list back and deletes the root. Start opens session s1, Upload sends
 * one file in it, Request uses a new connection per call, and Exchange writes one request and
 * reads back the response head and body.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PhotoSync.Tests
{
    /// <summary>
    /// The receive side through Worker, as startWorker runs it, on a port of its own on
    /// 127.0.0.1, with the test playing the phone over raw sockets. Two receive folders, the
    /// first active.
    /// </summary>
    public class ReceiveTests : IDisposable
    {
        readonly PhotoSync main = ProgramFixture.Main;
        /// <summary>
        /// A new GUID per test instance, so each test receives into folders of its own.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "melnobex-tests", "receive-" + Guid.NewGuid().ToString("N"));
        readonly string active, other;
        readonly ReceiveFolder otherFolder;
        readonly ReceiveFoldersDataSource programFolders;
        readonly int port;
        readonly Worker worker;
        readonly Thread thread;

        public ReceiveTests()
        {
            active = Directory.CreateDirectory(Path.Combine(root, "active")).FullName;
            other = Directory.CreateDirectory(Path.Combine(root, "other")).FullName;
            otherFolder = new ReceiveFolder { active = false, title = "Other", path = other };
            Properties.Settings settings = Properties.Settings.Default;
            // The program's own folder list is kept here and restored in Dispose.
            programFolders = settings.receiveDirectories;
            settings.openAfterTransfer = false;
            settings.ignorePermissionSettings = true;
            settings.flatSave = true;
            // The first folder is active. The second is inactive and is reached only through its
            // uuid.
            settings.receiveDirectories = new ReceiveFoldersDataSource {
                new ReceiveFolder { active = true, title = "Active", path = active }, otherFolder };

            // Binding port 0 lets the system pick a free port, which is read back and released so
            // the Worker can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            worker = NewWorkerOn(port);
            // DoWork runs on its own thread until RequestStop, which Dispose calls.
            thread = new Thread(worker.DoWork);
            thread.Start();
        }

        /// <summary>
        /// A Worker on the port, built on the UI thread as startWorker does, so that the program
        /// never sees the port setting changed.
        /// </summary>
        Worker NewWorkerOn(int workerPort)
        {
            return ProgramFixture.Ui(() =>
            {
                int programPort = Properties.Settings.Default.port;
                Properties.Settings.Default.port = workerPort;
                try
                {
                    return new Worker(main, active, main.trayIcon, false);
                }
                finally
                {
                    // This runs even when the constructor throws, as in
                    // APortInUseFailsInTheConstructor, so the program's port setting is always
                    // restored.
                    Properties.Settings.Default.port = programPort;
                }
            });
        }

        public void Dispose()
        {
            worker.RequestStop();
            // A worker still running after 5 s fails the test instead of hanging the run.
            Assert.True(thread.Join(5000), "DoWork did not end after RequestStop");
            Properties.Settings.Default.receiveDirectories = programFolders;
            // Removes both receive folders along with everything they received.
            Directory.Delete(root, true);
        }

        [Fact]
        public void ReceivesATransferIntoTheActiveFolder()
        {
            JObject alive = JObject.Parse(Body(Request("GET", "/alive")));
            // The alive answer carries the machine name from the settings as servicename.
            Assert.Equal(Properties.Settings.Default.machineName, (string)alive["servicename"]);
            JArray folders = (JArray)JObject.Parse(Body(Request("GET", "/albumList")))["folders"];
            // Folders come back in settings order with full paths, the inactive one included.
            Assert.Equal(new[] { active, other }, folders.Select(f => (string)f["FolderPath"]));
            Assert.Equal(otherFolder.uuid, (string)folders[1]["FolderUuid"]);

            Assert.StartsWith("HTTP/1.1 200 OK", Start());
            // After a start, the form reports a transfer and the worker's state is 1; after
            // stopTransfer below, the flag is false and the state is 2.
            Assert.True(main.isTransferring);
            Assert.Equal(1, worker.getTransferState());
            // Random bytes from fixed seeds, so every run sends the same content and different
            // seeds give different content.
            byte[] photo = Data(150000, 1), video = Data(90000, 2);
            Assert.StartsWith("HTTP/1.1 200 OK", Upload("IMG_0001.JPG", photo));
            Assert.StartsWith("HTTP/1.1 200 OK", Upload("IMG_0002.MOV", video));
            // Start announced a file count of 2 and both files arrived, so the menu shows
            // Strings.fileOf filled with 2 and 2.
            Assert.Contains(string.Format(Strings.fileOf, 2, 2), ProgramFixture.Ui(() => main.menuItemSyncing.Text));
            Assert.StartsWith("HTTP/1.1 200 OK", Request("PUT", "/stopTransfer", new[] { "x-session: s1" }));

            Assert.False(main.isTransferring);
            Assert.Equal(2, worker.getTransferState());
            Assert.Equal(new[] { "IMG_0001.JPG", "IMG_0002.MOV" }, Files(active));
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(active, "IMG_0001.JPG")));
            Assert.Equal(video, File.ReadAllBytes(Path.Combine(active, "IMG_0002.MOV")));
        }

        /// <summary>startWorker shows ListenerError when the constructor throws.</summary>
        [Fact]
        public void APortInUseFailsInTheConstructor()
        {
            // The worker built in the constructor already holds this port, so a second Worker on
            // it fails. GetBaseException reaches the socket error through whatever wraps it on the
            // way back from the UI thread.
            Exception failure = Record.Exception(() => NewWorkerOn(port));
            Assert.IsType<SocketException>(failure.GetBaseException());
        }

        [Fact]
        public void KeepsOtherBytesOfTheSameNameAsACopyAndTheSameBytesOnce()
        {
            Start();
            byte[] first = Data(5000, 1), second = Data(5000, 2);
            // Trace: first is stored as IMG.JPG. second differs and becomes IMG_1.JPG. The repeats
            // of first and second match those two files and add nothing.
            foreach (byte[] data in new[] { first, second, first, second })
                Assert.StartsWith("HTTP/1.1 200 OK", Upload("IMG.JPG", data));
            Assert.Equal(new[] { "IMG.JPG", "IMG_1.JPG" }, Files(active));
            Assert.Equal(second, File.ReadAllBytes(Path.Combine(active, "IMG_1.JPG")));
        }

        /// <summary>The phone picks another receive folder, or asks for device and album subfolders.</summary>
        [Theory]
        [InlineData("targetalbumid")]
        [InlineData("create-subdirs")]
        public void StoresWhereThePhoneAsks(string ask)
        {
            // With targetalbumid, the file goes to the inactive folder whose uuid is sent. With
            // create-subdirs, it goes below the active folder into Phone/Album, the device and
            // album names that Start sends.
            string folder = ask == "targetalbumid" ? other : Path.Combine(active, "Phone", "Album");
            // The requested header goes ahead of Start's default headers.
            Start(ask == "targetalbumid" ? "x-photosync-targetalbumid: " + otherFolder.uuid : "x-photosync-create-subdirs: true");
            byte[] photo = Data(20000, 3);
            Assert.StartsWith("HTTP/1.1 200 OK", Upload("IMG.JPG", photo));
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(folder, "IMG.JPG")));
        }

        /// <summary>
        /// Bodies that come in several reads after a 100 Continue, two requests on one
        /// connection: the start's body lines name device and album.
        /// </summary>
        [Fact]
        public void TakesBodiesInSeveralReadsAfter100Continue()
        {
            byte[] photo = Data(60000, 4);
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                // The same header array serves both requests on this connection; only its second
                // entry is changed below.
                string[] expect = { "x-session: s1", "x-photosync-create-subdirs: true", "Expect: 100-continue" };
                // The start body is cut mid-word across three writes. Joined, it reads Phone,
                // Album, 1 and a model name, one per line.
                Assert.StartsWith("HTTP/1.1 200 OK", Exchange(stream, "PUT", "/startTransfer", expect, Ascii("Pho"), Ascii("ne\nAl"), Ascii("bum\n1\niPhone\n")));
                // The create-subdirs header is replaced by the file name, while session and Expect
                // stay.
                expect[1] = "x-photosync-filename: " + Base64("IMG.JPG");
                // The photo goes as 1000 bytes and then the rest, so the server has to join two
                // reads.
                Assert.StartsWith("HTTP/1.1 200 OK", Exchange(stream, "PUT", "/IMG.JPG", expect, photo.Take(1000).ToArray(), photo.Skip(1000).ToArray()));
            }
            // No name headers were sent, so the Phone and Album folders come from the lines of the
            // start body.
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(active, "Phone", "Album", "IMG.JPG")));
        }

        [Fact]
        public void AnUploadCutOffMidwayLeavesNoFile()
        {
            Start();
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                // The head promises 100000 bytes, but only 40000 follow.
                Write(stream, "PUT /IMG.JPG HTTP/1.1\r\nx-session: s1\r\nContent-Length: 100000\r\n\r\n");
                stream.Write(Data(40000, 5), 0, 40000);
                // One file in the active folder shows that the server has begun writing the
                // partial upload. Leaving the using block then closes the connection mid-body.
                Assert.True(ProgramFixture.WaitFor(() => Directory.GetFiles(active).Length == 1), "no temp file");
            }
            Assert.True(ProgramFixture.WaitFor(() => !main.isTransferring), "the hang-up was not reported");
            // The partial file was removed rather than kept under any name.
            Assert.Empty(Files(active));
            byte[] photo = Data(1000, 6);
            // Session s1 still accepts a complete upload afterwards.
            Assert.StartsWith("HTTP/1.1 200 OK", Upload("IMG.JPG", photo));
            Assert.Equal(photo, File.ReadAllBytes(Path.Combine(active, "IMG.JPG")));
        }

        /// <summary>An active folder with no path set asks for a folder; Cancel ends the transfer.</summary>
        [Fact]
        public void AnActiveFolderWithNoPathAsksForAFolder()
        {
            // This changes the list the constructor put in place, so the program's own folders are
            // not touched.
            Properties.Settings.Default.receiveDirectories[0].path = null;
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                Write(client.GetStream(), "PUT /startTransfer HTTP/1.1\r\nx-session: s1\r\nContent-Length: 0\r\n\r\n");
                Form dialog = null;
                // The dialog is found among the open forms by a control whose text is
                // Strings.chooseNewSavePath.
                Assert.True(ProgramFixture.WaitFor(() => (dialog = ProgramFixture.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(
                    f => f.Controls.Cast<Control>().Any(c => c.Text == Strings.chooseNewSavePath)))) != null), "no folder dialog");
                // The dialog is closed on its own thread through Invoke; closing it counts as
                // Cancel.
                dialog.Invoke(new Action(dialog.Close));
                Assert.True(ProgramFixture.WaitFor(() => !main.isTransferring), "the transfer did not end");
            }
        }

        string Start(params string[] headers)
        {
            // Extra headers come first, then session s1, Base64 device and album names, a file
            // count of 2, and the model.
            return Request("PUT", "/startTransfer", headers.Concat(new[] {
                "x-session: s1", "x-photosync-devicename: " + Base64("Phone"), "x-photosync-albumname: " + Base64("Album"),
                "x-photosync-filecount: 2", "x-photosync-devicemodel: iPhone" }).ToArray());
        }

        string Upload(string name, byte[] data)
        {
            // The file name travels Base64-encoded in a header, besides appearing in the path.
            return Request("PUT", "/" + name, new[] { "x-session: s1", "x-photosync-filename: " + Base64(name) }, data);
        }

        string Request(string method, string uri, string[] headers = null, params byte[][] parts)
        {
            // A new connection per call, closed once the response has been read.
            using (TcpClient client = new TcpClient("127.0.0.1", port))
                return Exchange(client.GetStream(), method, uri, headers ?? new string[0], parts);
        }

        /// <summary>
        /// One request on the stream; the body parts go one by one, after the 100 Continue when
        /// the head expects one. Returns the response head and body.
        /// </summary>
        static string Exchange(NetworkStream stream, string method, string uri, string[] headers, params byte[][] parts)
        {
            // A silent server makes reads throw after 10 s instead of hanging the test.
            stream.ReadTimeout = 10000;
            // Content-Length is the sum of all parts, sent up front even though the parts follow
            // in separate writes.
            Write(stream, method + " " + uri + " HTTP/1.1\r\nHost: 127.0.0.1\r\n" + string.Concat(headers.Select(h => h + "\r\n"))
                + "Content-Length: " + parts.Sum(p => p.Length) + "\r\n\r\n");
            // With Expect: 100-continue, the body may only follow the interim response, which must
            // be exactly a bare 100 Continue head.
            if (headers.Contains("Expect: 100-continue"))
                Assert.Equal("HTTP/1.1 100 Continue\r\n\r\n", ReadHead(stream));
            foreach (byte[] part in parts)
            {
                stream.Write(part, 0, part.Length);
                // The pause between parts makes separate reads on the server likely, though TCP
                // does not promise it.
                Thread.Sleep(100);
            }
            string head = ReadHead(stream);
            // The body length comes from the response head. A head without Content-Length makes
            // int.Parse throw on the empty group.
            byte[] body = new byte[int.Parse(Regex.Match(head, @"Content-Length: (\d+)").Groups[1].Value)];
            // Read can return fewer bytes than asked for, so reading goes on until the body is
            // full.
            for (int read = 0; read < body.Length; )
                read += stream.Read(body, read, body.Length - read);
            return head + Encoding.UTF8.GetString(body);
        }

        static string ReadHead(NetworkStream stream)
        {
            StringBuilder head = new StringBuilder();
            // The head is read one byte at a time, so nothing past the blank line is taken and the
            // body stays in the stream for the caller.
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                Assert.True(b >= 0, "connection closed before the response: " + head);
                // Each byte becomes one char, which is enough for an ASCII head.
                head.Append((char)b);
            }
            return head.ToString();
        }

        static string Body(string response)
        {
            // Everything after the first blank line is the body.
            return response.Substring(response.IndexOf("\r\n\r\n") + 4);
        }

        static void Write(NetworkStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        static string[] Files(string folder)
        {
            // The ordinal sort gives a fixed order for comparing with the expected arrays.
            return Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        static byte[] Data(int length, int seed)
        {
            byte[] data = new byte[length];
            // A seeded Random yields fixed content for each seed.
            new Random(seed).NextBytes(data);
            return data;
        }

        static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        static string Base64(string text)
        {
            // UTF-8 bytes in Base64, the form the name headers take.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
