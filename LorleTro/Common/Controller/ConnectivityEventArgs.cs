/*
 * Carries a ConnectivityStatus to event handlers; the constructor sets it and the setter is
 * private, so handlers cannot change it.
 */
using System;
using System.Net.NetworkInformation;

namespace LorleTro.Common.Controller
{
    public class ConnectivityEventArgs : EventArgs
    {
        public ConnectivityEventArgs(ConnectivityStatus status)
        {
            Status = status;
        }

        public ConnectivityStatus Status { get; private set; }
    }
}
