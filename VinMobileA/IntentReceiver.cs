/*
 * Reacts to events from a push messaging library by overriding its base receiver. Opening a
 * notification reads the "id", "rtid" and "rid" strings from the push bundle and parses them. If
 * MainActivity is running, the app is brought to the front and the push is handled at once.
 * Otherwise MainActivity is started with the raw strings as extras. A successful channel
 * registration stores the channel id as the global device token.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Com.Elnonix.Actions;
using Com.Elnonix.Push;
using LorleTro.Common.Model.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VinMobileA
{
	/// <summary>
	/// The manifest filter also registers this receiver for the boot-completed broadcast.
	/// </summary>
	[BroadcastReceiver]
	[IntentFilter(new[] { Android.Content.Intent.ActionBootCompleted })]

	public class IntentReceiver : BaseIntentReceiver
	{
		public static string APID_UPDATED_ACTION_SUFFIX = ".apid.updated";

		public IntentReceiver ()
		{
		}


		protected override void OnPushReceived (Context context, PushMessage message, int notificationId)
		{
		}

		protected override bool OnNotificationOpened (Context context, PushMessage message, int notificationId)
		{
			var id = message.PushBundle.GetString ("id");
			var type = message.PushBundle.GetString ("rtid");
			var refId = message.PushBundle.GetString ("rid");




			long iRefId = 0;
			// The parsed "id" overwrites the notificationId parameter; a missing or non-numeric id
			// leaves it 0, so the method returns false.
			int.TryParse (id, out notificationId);
			long.TryParse (refId, out iRefId);
			int typeId;
			int.TryParse (type, out typeId);
			// A missing or non-numeric "rtid" parses to 0, and that 0 is cast to NotificationType
			// unchecked.
			NotificationType notificationType = (NotificationType)typeId;

			if (notificationId > 0) {
				

				// With the app already running, the root activity is brought forward and the push
				// is handled right away, using the values parsed above.
				if (MainActivity.IsRunning) {

					var newIntent = new Android.Content.Intent ("intent.android.intent.action.MAIN");
					newIntent.SetComponent (new ComponentName (context.PackageName, App.RootActivity.Class.Name));
					newIntent.SetFlags (ActivityFlags.NewTask);
					context.ApplicationContext.StartActivity (newIntent);

					Utils.HandlePushNotification (App.RootActivity, notificationId, iRefId, notificationType);


				} else {
					
                    // Cold start: the three unparsed strings are passed on under their original
                    // keys rather than the parsed numbers.
                    var intent = new Intent("android.intent.action.MAIN");
                    intent.PutExtra("id", id);
                    intent.PutExtra("rtid", type);
                    intent.PutExtra("rid", refId);
                    intent.SetClass(Android.App.Application.Context, typeof(VinMobileA.MainActivity));
					intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.BroughtToFront | ActivityFlags.ReorderToFront);
					Android.App.Application.Context.StartActivity(intent);

				}
				return true;
			} else {
				return false;
			}
		}

		protected override void OnChannelRegistrationSucceeded (Context context, string channelId)
		{
			// A null channel id is stored as an empty string, so the global token is never null
			// after this runs.
			LorleTro.Common.Global.DeviceToken = channelId != null ? channelId : string.Empty;
		}

		protected override void OnBackgroundPushReceived (Context p0, PushMessage p1)
		{
		}

		protected override void OnChannelRegistrationFailed (Context p0)
		{
		}

		protected override bool OnNotificationActionOpened (Context p0, PushMessage p1, int p2, string p3, bool p4)
		{
			return false;
		}

	}
}
