// Stand-in for the phone app that receives photos (a device that can't be had here), written from
// the requests this program sends (see the send side of the protocol notes). It answers on
// 127.0.0.1 from the albums it holds, stores every upload under <folder>/<album name>/, and
// publishes itself over Bonjour as an iPhone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using ZeroconfService;

namespace PhoneStandIn
{
    public class Phone
    {
        /// <summary>An album or, with PhotoKit, a folder of albums; parentId null at the top level.</summary>
        private class Collection
        {
            public string id = Guid.NewGuid().ToString();
            public string name;
            public string type = "album";
            public string parentId;
        }

        private readonly int port;
        private readonly string folder;
        private readonly bool photokit;
        private readonly string name;
        private readonly List<Collection> collections = new List<Collection>();
        private readonly Collection cameraRoll = new Collection { name = "Camera Roll" };
        /// <summary>The target album of each open transfer session.</summary>
        private readonly Dictionary<string, Collection> sessions = new Dictionary<string, Collection>();
        private HttpListener listener;
        private NetService service;

        public Phone(int port, string folder, bool photokit, string name)
        {
            this.port = port;
            this.folder = folder;
            this.photokit = photokit;
            this.name = name;
            collections.Add(cameraRoll);
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            // Autotransfer falls back to the host name that Bonjour gives: answer to it too, where
            // it stays on this machine.
            listener.Prefixes.Add("http://localhost:" + port + "/");
            if (Dns.GetHostAddresses(Environment.MachineName).All(IPAddress.IsLoopback))
                listener.Prefixes.Add("http://" + Environment.MachineName + ":" + port + "/");
            listener.Start();
            Thread thread = new Thread(Serve) { IsBackground = true };
            thread.Start();

            service = new NetService(null, "_photosync._tcp", name, port);
            service.TXTRecordData = NetService.DataFromTXTRecordDictionary(new Hashtable { { "system", "ios" }, { "device", "iPhone" }, { "os", "17.0" } });
            service.Publish();
        }

        public void Stop()
        {
            service.Stop();
            listener.Close();
        }

        /// <summary>Answers one request at a time, as the program sends them, until Stop.</summary>
        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                HttpListenerRequest request = context.Request;
                int status = 200;
                string answer;
                try
                {
                    answer = Answer(request, ref status);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = e.Message;
                }
                Console.WriteLine("{0} {1} {2}", request.HttpMethod, request.Url.AbsolutePath, status);
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request, ref int status)
        {
            string session = request.Headers["X-Session"] ?? "";
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /alive":
                    return JsonConvert.SerializeObject(new { devicetype = "iPhone", servicename = name, system = "iOS", photokit = photokit ? "1" : "0" });
                case "PUT /albumList":
                    return JsonConvert.SerializeObject(collections.Where(c => c.type == "album").Select(c => new { c.id, c.name, roll = Roll(c) }));
                case "PUT /albumListPhotoKit":
                    string parentId = Header(request, "X-ParentCollectionId");
                    return JsonConvert.SerializeObject(collections.Where(c => c.parentId == parentId).Select(c => new { c.id, c.name, roll = Roll(c), collectionType = c.type }));
                case "PUT /createCollection":
                    Collection created = new Collection { name = Header(request, "X-CollectionTitle"), type = Header(request, "X-CollectionType"), parentId = Header(request, "X-ParentCollectionId") };
                    collections.Add(created);
                    return created.id;
                case "PUT /startTransfer":
                    Collection album = TargetAlbum(Header(request, "X-PhotoSync-TargetalbumName"), request.Headers["X-PhotoSync-TargetalbumID"]);
                    if (album == null)
                    {
                        status = 404;
                        return "No such album";
                    }
                    sessions[session] = album;
                    return "OK";
                case "PUT /stopTransfer":
                    sessions.Remove(session);
                    return "OK";
            }
            if (request.HttpMethod != "PUT" || request.Url.AbsolutePath.Length < 2)
            {
                status = 404;
                return "Not found";
            }
            return Upload(request, session);
        }

        /// <summary>The album an upload session goes to: the camera roll when none is named.</summary>
        private Collection TargetAlbum(string albumName, string albumId)
        {
            if (albumId == null || albumId == "standard")
            {
                return cameraRoll;
            }
            if (albumId == "new")
            {
                Collection album = collections.FirstOrDefault(c => c.type == "album" && c.name == albumName);
                if (album == null)
                {
                    album = new Collection { name = albumName };
                    collections.Add(album);
                }
                return album;
            }
            return collections.FirstOrDefault(c => c.type == "album" && c.id == albumId);
        }

        /// <summary>Stores the body under its file name; the answer's second div is 0 on success.</summary>
        private string Upload(HttpListenerRequest request, string session)
        {
            string message = "OK";
            int code = 0;
            try
            {
                Collection album;
                if (!sessions.TryGetValue(session, out album))
                {
                    throw new InvalidOperationException("No transfer session " + session);
                }
                string albumFolder = Path.Combine(folder, album.name);
                Directory.CreateDirectory(albumFolder);
                using (FileStream file = File.Create(Path.Combine(albumFolder, Path.GetFileName(Header(request, "X-PhotoSync-Filename")))))
                {
                    request.InputStream.CopyTo(file);
                }
            }
            catch (Exception e)
            {
                message = e.Message;
                code = 1;
            }
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\"><body>\n<div>"
                + WebUtility.HtmlEncode(message) + "</div>\n<div>" + code + "</div>\n</body></html>";
        }

        private int Roll(Collection c)
        {
            return c == cameraRoll ? 1 : 0;
        }

        /// <summary>A Base64 header as text, or null when absent.</summary>
        private static string Header(HttpListenerRequest request, string key)
        {
            string value = request.Headers[key];
            return value == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
