/*
 * WebView client that loads every requested URL inside the same WebView.
 */
using Android.Webkit;

namespace VinMobileA
{
	public class WebViewHelper : WebViewClient
	{
		public WebViewHelper ()
		{
		}
		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			view.LoadUrl(url);
			// Returning true means the load has already been handled here.
			return true;
		}
	}
}
