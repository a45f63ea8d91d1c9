using System;
using Android.App;
using Android.Content;
using Android.Net;
using LorleTro.Common.Controller;
using VinMobileA.Code.Controller;

namespace VinMobileA.Code.BroadcastReceivers
{
	/// <summary>
	/// Receives the system's connectivity broadcasts and passes the new status on to every
	/// ConnectivityInfo.
	/// </summary>
	[BroadcastReceiver]
	[IntentFilter(new[] { "android.net.conn.CONNECTIVITY_CHANGE" })]
	public class ConnectivityInfoReceiver : BroadcastReceiver
	{
		public static event Action<ConnectivityStatus> ConnectivityChanged;

		public override void OnReceive(Context context, Intent intent)
		{
			var handler = ConnectivityChanged;
			if (handler != null)
			{
				var manager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
				handler(ConnectivityInfo.ParseStatus(manager.ActiveNetworkInfo));
			}
		}
	}
}
