/*
 * Fragment that only inflates and shows the splash layout, with no logic or state of its own.
 */
using Android.OS;
using LorleTro.Models;

using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LorleTro.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleTro.Common.Model.Enums;

namespace VinMobileA
{
	public class SplashFragment : Fragment
	{
		public SplashFragment () {}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Not attached to the container, since the framework adds the returned view itself.
			var view = inflater.Inflate(Resource.Layout.Splash, container, false);
			return view;
		}

	}
}
