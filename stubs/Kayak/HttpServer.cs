// Stand-in for the Kayak HTTP server library (see Kayak.cs): the server that Worker runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Kayak.Http
{
    /// <summary>
    /// A small HTTP/1.1 server for request bodies sent with Content-Length. The constructor binds
    /// the port, so a port in use throws there. Run serves on the calling thread, with a thread
    /// per connection, until Stop; then it closes the listener and the open connections.
    /// </summary>
    public class HttpServer
    {
        readonly TcpListener listener;
        readonly IHttpRequestDelegate requestDelegate;
        readonly IServerConnectionDelegate connectionDelegate;
        readonly List<Socket> connections = new List<Socket>();
        volatile bool stopped;

        public HttpServer(int port, IHttpRequestDelegate requestDelegate, IServerConnectionDelegate connectionDelegate)
        {
            this.requestDelegate = requestDelegate;
            this.connectionDelegate = connectionDelegate;
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
        }

        /// <summary>Accepts connections until Stop, which it checks for every 100 ms.</summary>
        public void Run()
        {
            try
            {
                while (!stopped)
                {
                    if (!listener.Server.Poll(100000, SelectMode.SelectRead))
                        continue;
                    Socket socket = listener.AcceptSocket();
                    lock (connections)
                        connections.Add(socket);
                    new Thread(new Connection(this, socket).Serve) { IsBackground = true }.Start();
                }
            }
            finally
            {
                listener.Stop();
                lock (connections)
                    foreach (Socket socket in connections)
                        Close(socket);
            }
        }

        public void Stop()
        {
            stopped = true;
        }

        /// <summary>Shutdown first, so that a thread blocked in Receive on it returns.</summary>
        static void Close(Socket socket)
        {
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }

        /// <summary>One client connection: requests one after another until either side closes.</summary>
        class Connection : ISocket
        {
            static readonly byte[] endOfHead = { 13, 10, 13, 10 };

            readonly HttpServer server;
            readonly Socket socket;
            readonly byte[] buffer = new byte[16384];
            int position, length; // the bytes of buffer read from the socket and not yet used

            public Connection(HttpServer server, Socket socket)
            {
                this.server = server;
                this.socket = socket;
            }

            public void Serve()
            {
                try
                {
                    while (ServeRequest())
                    {
                    }
                }
                catch (Exception e)
                {
                    server.connectionDelegate.OnError(e);
                }
                finally
                {
                    lock (server.connections)
                        server.connections.Remove(socket);
                    Close(socket);
                }
            }

            /// <summary>
            /// Serves one request: the head to the request delegate, then the body to the consumer
            /// it connected, if any. False when the connection is to be closed: the peer went, asked
            /// for it, or the request was left unanswered (so the peer does not wait forever).
            /// </summary>
            bool ServeRequest()
            {
                string text = ReadHead();
                if (text == null)
                    return false;
                string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                string[] requestLine = lines[0].Split(' ');
                if (requestLine.Length < 2)
                    return false;
                HttpRequestHead head = new HttpRequestHead { Method = requestLine[0], Uri = requestLine[1], Headers = new Dictionary<string, string>() };
                for (int i = 1; i < lines.Length; i++)
                {
                    int colon = lines[i].IndexOf(':');
                    if (colon > 0)
                        head.Headers[lines[i].Substring(0, colon)] = lines[i].Substring(colon + 1).Trim();
                }
                long left = long.Parse(Header(head, "Content-Length") ?? "0");

                Response response = new Response(socket);
                RequestBody body = new RequestBody();
                server.requestDelegate.OnRequest(head, body, response);
                IDataConsumer consumer = body.consumer;
                if (consumer != null && string.Equals(Header(head, "Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
                    socket.Send(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                while (left > 0)
                {
                    // A fresh array for every read: the consumer may keep the segment.
                    byte[] data = new byte[Math.Min(left, 65536)];
                    int count = ReadBody(data);
                    if (count == 0)
                    {
                        if (consumer != null)
                            consumer.OnError(new IOException("The peer hung up in the request body"));
                        server.connectionDelegate.OnPeerHangUp(this);
                        return false;
                    }
                    left -= count;
                    if (consumer != null)
                        consumer.OnData(new ArraySegment<byte>(data, 0, count), null);
                }
                if (consumer != null)
                    consumer.OnEnd();
                return response.sent && !string.Equals(Header(head, "Connection"), "close", StringComparison.OrdinalIgnoreCase);
            }

            static string Header(HttpRequestHead head, string name)
            {
                foreach (KeyValuePair<string, string> header in head.Headers)
                    if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
                        return header.Value;
                return null;
            }

            /// <summary>The head up to its empty line, or null when the peer goes first.</summary>
            string ReadHead()
            {
                MemoryStream head = new MemoryStream();
                int matched = 0; // how many bytes of CR LF CR LF were just read
                while (matched < endOfHead.Length)
                {
                    if (position == length)
                    {
                        position = 0;
                        length = Receive(buffer);
                        if (length == 0)
                            return null;
                    }
                    byte b = buffer[position++];
                    head.WriteByte(b);
                    matched = b == endOfHead[matched] ? matched + 1 : (b == 13 ? 1 : 0);
                    if (head.Length > 65536)
                        throw new InvalidDataException("Request head too long");
                }
                return Encoding.UTF8.GetString(head.GetBuffer(), 0, (int)head.Length - endOfHead.Length);
            }

            /// <summary>Body bytes, first those read with the head; 0 when the peer has gone.</summary>
            int ReadBody(byte[] data)
            {
                if (position == length)
                    return Receive(data);
                int count = Math.Min(data.Length, length - position);
                Buffer.BlockCopy(buffer, position, data, 0, count);
                position += count;
                return count;
            }

            int Receive(byte[] data)
            {
                try
                {
                    return socket.Receive(data);
                }
                catch (SocketException)
                {
                    return 0;
                }
                catch (ObjectDisposedException)
                {
                    return 0;
                }
            }
        }

        /// <summary>The request body as the delegate sees it: it only records the consumer.</summary>
        class RequestBody : IDataProducer
        {
            public IDataConsumer consumer;

            public IDisposable Connect(IDataConsumer channel)
            {
                consumer = channel;
                return null;
            }
        }

        /// <summary>
        /// Writes the head and the body the delegate gives for one request, once. When the peer
        /// has gone, the response is dropped without a word.
        /// </summary>
        class Response : IHttpResponseDelegate, IDataConsumer
        {
            readonly Socket socket;
            public volatile bool sent;

            public Response(Socket socket)
            {
                this.socket = socket;
            }

            public void OnResponse(IHttpResponseHead head, IDataProducer body)
            {
                lock (this)
                {
                    if (sent)
                        return;
                    sent = true;
                }
                StringBuilder text = new StringBuilder("HTTP/1.1 " + head.Status + "\r\n");
                foreach (KeyValuePair<string, string> header in head.Headers)
                    text.Append(header.Key + ": " + header.Value + "\r\n");
                try
                {
                    socket.Send(Encoding.UTF8.GetBytes(text.Append("\r\n").ToString()));
                    if (body != null)
                        body.Connect(this);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }

            public bool OnData(ArraySegment<byte> data, Action continuation)
            {
                socket.Send(data.Array, data.Offset, data.Count, SocketFlags.None);
                return false;
            }

            public void OnEnd()
            {
            }

            /// <summary>A response body cut short cannot be framed: the connection ends.</summary>
            public void OnError(Exception e)
            {
                Close(socket);
            }
        }
    }
}
