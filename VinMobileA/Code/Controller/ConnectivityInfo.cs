/*
 * Reports the device's network connectivity through Android's ConnectivityManager and re-raises
 * ConnectivityInfoReceiver's static change event as this instance's ConnectivityChanged event.
 * IsConnected and Status query the active network on every read, and ParseStatus maps that
 * NetworkInfo to a ConnectivityStatus. The constructor subscribes to the static event, so Dispose
 * must be called to unsubscribe; until then the static event holds a reference to this instance.
 */
using System;
using Android.Content;
using Android.Net;
using LorleTro.Common.Controller;
using VinMobileA.Code.BroadcastReceivers;

namespace VinMobileA.Code.Controller
{
	public class ConnectivityInfo : IConnectivityInfo, IDisposable
	{
		#region Fields

		private Context context;

		#endregion

		#region Constructors

		public ConnectivityInfo(Context context)
		{
			this.context = context;
			ConnectivityInfoReceiver.ConnectivityChanged += OnConnectivityChanged;
		}

		#endregion

		#region Properties

		public bool IsConnected
		{
			get
			{
				ConnectivityManager manager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
				// ActiveNetworkInfo is null when no network is active, which counts as not
				// connected.
				return manager.ActiveNetworkInfo != null && manager.ActiveNetworkInfo.IsConnected;
			}
		}

		public ConnectivityStatus Status
		{
			get
			{
				ConnectivityManager manager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
				return ParseStatus(manager.ActiveNetworkInfo);
			}
		}

		#endregion

		#region Static Methods

		public static ConnectivityStatus ParseStatus(NetworkInfo info)
		{
			// A null or disconnected network always yields None.
			if (info != null && info.IsConnected)
			{
				switch (info.Type)
				{
					// Wimax and Bluetooth are reported as Cellular along with the mobile types.
					// Any unlisted type, such as Ethernet, falls through to None.
					case ConnectivityType.Mobile:
					case ConnectivityType.MobileDun:
					case ConnectivityType.MobileHipri:
					case ConnectivityType.MobileMms:
					case ConnectivityType.MobileSupl:
					case ConnectivityType.Wimax:
					case ConnectivityType.Bluetooth:
						return ConnectivityStatus.Cellular;
					case ConnectivityType.Wifi:
						return ConnectivityStatus.Wifi;
				}
			}

			return ConnectivityStatus.None;
		}

		#endregion

		#region IDisposable Methods

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ConnectivityInfoReceiver.ConnectivityChanged -= OnConnectivityChanged;
			}
		}

		#endregion

		#region Events

		public event EventHandler<ConnectivityEventArgs> ConnectivityChanged;

		#endregion

		#region Event Raising

		/// <summary>
		/// Wraps the receiver's status in event args, with this instance as the sender.
		/// </summary>
		private void OnConnectivityChanged(ConnectivityStatus status)
		{
			if (ConnectivityChanged != null)
			{
				ConnectivityChanged(this, new ConnectivityEventArgs(status));
			}
		}

		#endregion
	}
}
