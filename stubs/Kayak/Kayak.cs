// PENDING: minimal declarations, replaced by the real HTTP server.
using System;
using System.Collections.Generic;
namespace Kayak
{
    public interface ISocket { }
    public interface IDataConsumer { void OnError(Exception e); bool OnData(ArraySegment<byte> data, Action continuation); void OnEnd(); }
    public interface IDataProducer { IDisposable Connect(IDataConsumer channel); }
}
namespace Kayak.Http
{
    public struct HttpRequestHead { public string Method; public string Uri; public IDictionary<string, string> Headers; }
    public interface IHttpResponseHead { string Status { get; } IDictionary<string, string> Headers { get; } }
    public class HttpResponseHead : IHttpResponseHead { public string Status { get; set; } public IDictionary<string, string> Headers { get; set; } }
    public interface IHttpResponseDelegate { void OnResponse(IHttpResponseHead head, Kayak.IDataProducer body); }
    public interface IHttpRequestDelegate { void OnRequest(HttpRequestHead head, Kayak.IDataProducer body, IHttpResponseDelegate response); }
    public interface IServerConnectionDelegate { void OnPeerHangUp(Kayak.ISocket socket); void OnError(Exception e); }
}
