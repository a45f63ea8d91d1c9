/*
 * Checks network connectivity through the system ConnectivityManager, caches the result in a
 * static flag, and can show an alert when there is no connection.
 */
using Android.App;
using Android.Net;

namespace VinMobileA
{
	public static class Reachability
	{
		public static bool IsConnected;

		public static bool GetConnectionStatus(bool showdialog = true, bool ignoreWifiNotAssociated = false)
		{
			var connectivityManager = (ConnectivityManager)App.RootActivity.GetSystemService(Android.Content.Context.ConnectivityService);
			var activeConnection = connectivityManager.ActiveNetworkInfo;
			// No active network counts as disconnected, as does a network that exists but is not
			// yet connected.
			IsConnected = (activeConnection != null) && activeConnection.IsConnected;

			if (!IsConnected && showdialog)
			{
				ShowNoNetworkDialog();
			}

			return IsConnected;
		}

		public  static void ShowNoNetworkDialog()
		{
			Utils.DisplayAlertDialog("No Internet Connection", "An internet connection via WiFi or cellular network is required.");
		}


	}
}
