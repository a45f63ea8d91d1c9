using System;

namespace LorleTro.Common.Controller
{
    /// <summary>
    /// Stored by name. The second names are the gallery's and alias the queue's own states.
    /// </summary>
    public enum ImageQueueStatus
    {
        None = 0,
        Pending = 1,
        Uploading = 2,
        Retrying = 3,
        Waiting = 4,
        Completed = 5,
        Faulted = 6,
        Queued = Pending,
        InProgress = Uploading,
        WaitingRetryProcess = Retrying,
        WaitingUpload = Waiting,
        Uploaded = Completed,
        Error = Faulted,
    }

    /// <summary>
    /// Offline and OnlineWifi are the queue's names for None and Wifi.
    /// </summary>
    public enum ConnectivityStatus
    {
        None = 0,
        Cellular = 1,
        Wifi = 2,
        Offline = None,
        OnlineWifi = Wifi,
    }

    public interface IConnectivityInfo
    {
        ConnectivityStatus Status { get; }

        event EventHandler<ConnectivityEventArgs> ConnectivityChanged;
    }
}
