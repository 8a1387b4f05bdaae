/*
 * Searcher contract: Search looks for devices of its Protocol, and Handle takes raw responses with
 * the sender endpoint. It raises DeviceFound or DeviceLost, and NextSearch gives the time of the
 * next search.
 */
using System;
using System.Net;

namespace Mono.Nat
{
    internal interface ISearcher
    {
        event EventHandler<DeviceEventArgs> DeviceFound;
        event EventHandler<DeviceEventArgs> DeviceLost;

        void Search();
        void Handle(IPAddress localAddress, byte[] response, IPEndPoint endpoint);

        DateTime NextSearch { get; }
        NatProtocol Protocol { get; }
    }
}
