// Stand-in for the Kayak HTTP server library the program was written against (no registry serves
// it). Written from its callers, PhotoSyncRequestDelegate and Worker: the data and socket types.
using System;

namespace Kayak
{
    /// <summary>The peer of a connection, handed to IServerConnectionDelegate.OnPeerHangUp.</summary>
    public interface ISocket { }

    /// <summary>
    /// Takes a stream of data. OnData's segment is the consumer's to keep. Exactly one of OnEnd
    /// (all data arrived) or OnError (the stream broke) ends it.
    /// </summary>
    public interface IDataConsumer
    {
        void OnError(Exception e);
        bool OnData(ArraySegment<byte> data, Action continuation);
        void OnEnd();
    }

    public interface IDataProducer
    {
        IDisposable Connect(IDataConsumer channel);
    }
}
