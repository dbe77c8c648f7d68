// Stand-in for the Kayak HTTP server library (see Kayak.cs): the HTTP types and the delegates
// the server calls.
using System;
using System.Collections.Generic;

namespace Kayak.Http
{
    /// <summary>
    /// Method and Uri as sent (Uri is the raw request-target); header names as sent, in wire
    /// order.
    /// </summary>
    public struct HttpRequestHead
    {
        public string Method;
        public string Uri;
        public IDictionary<string, string> Headers;
    }

    public interface IHttpResponseHead
    {
        string Status { get; }
        IDictionary<string, string> Headers { get; }
    }

    public class HttpResponseHead : IHttpResponseHead
    {
        public string Status { get; set; }
        public IDictionary<string, string> Headers { get; set; }
    }

    /// <summary>Answers one request; later calls, and calls after the peer is gone, do nothing.</summary>
    public interface IHttpResponseDelegate
    {
        void OnResponse(IHttpResponseHead head, Kayak.IDataProducer body);
    }

    /// <summary>
    /// Called once per request after its head is read. A body the delegate connects to is
    /// delivered after OnRequest returns.
    /// </summary>
    public interface IHttpRequestDelegate
    {
        void OnRequest(HttpRequestHead head, Kayak.IDataProducer body, IHttpResponseDelegate response);
    }

    /// <summary>Told when a peer hangs up in the middle of a request body, and of errors.</summary>
    public interface IServerConnectionDelegate
    {
        void OnPeerHangUp(Kayak.ISocket socket);
        void OnError(Exception e);
    }
}
