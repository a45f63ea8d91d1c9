/*
 * Shows a login dialog that remembers the last user name and server choice in the activity's
 * private preferences, sets the global base URL from a hidden radio group, and checks the entered
 * credentials. The login button and the Done key on the password field both call DoLogin, which
 * saves the user name, picks the URL and starts Authenticate. On success the password and server
 * are saved and ValueChanged fires with "OK". The server radio group appears after five quick
 * taps, or is toggled by a timed series of swipes, both read by a GestureDetector that gets the
 * root view's touches.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using XHUD;
using LorleTro.Common;
using LorleTro.Common.Model;
using VinMobileA.Code.Services;

namespace VinMobileA
{
    class LoginFragment : DialogFragment, IDialogInterfaceOnKeyListener, View.IOnTouchListener, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Created in DoLogin and reused by Authenticate, so Authenticate depends on DoLogin having
        /// run first to commit the password and server through it.
        /// </summary>
        ISharedPreferencesEditor edit;
        EditText user, pw;
        RadioGroup useDev;
        ISharedPreferences pref;

        /// <summary>
        /// Read only by OnKey: when false, the Back key is consumed and the dialog stays open.
        /// </summary>
        public bool IsCancelable = true;

        GestureDetector gestureDetector;

        /// <summary>
        /// Step of the swipe series: 0 after a right swipe, 1 after a left swipe, 2 after an upward
        /// swipe.
        /// </summary>
        int priorDirection;
        /// <summary>
        /// Time of the last right swipe; the final downward swipe must come less than 3 seconds
        /// after it.
        /// </summary>
        DateTime startSwipe = DateTime.Now;

        /// <summary>
        /// Set by the left and upward swipes, true only when each followed the step before it; the
        /// downward swipe requires it.
        /// </summary>
        bool swipeIsGood;

        /// <summary>
        /// Uptime in milliseconds of the previous tap; because it starts at zero, the first tap
        /// always exceeds the timeout and starts a new count.
        /// </summary>
        long lastTapGesture;
        int tapCount;
        const long GestureTimeout = 2000; //ms
        const int MinTapCount = 5;

        public event EventHandler<string> ValueChanged;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.Login, container, false);

            user = view.FindViewById<EditText>(Resource.Id.user);
            pw = view.FindViewById<EditText>(Resource.Id.pass);
            // Fills the version label with the installed package's version name.
            view.FindViewById<TextView>(Resource.Id.version).Text = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName;

            // The title reads Change User whenever Global.Key already holds a value.
            Dialog.SetTitle(string.IsNullOrEmpty(LorleTro.Common.Global.Key) ? "Login" : "Change User");
            Dialog.SetCancelable(Cancelable);
            Dialog.SetCanceledOnTouchOutside(false);

            user.RequestFocus();
            Dialog.Window.SetSoftInputMode(SoftInput.StateVisible);

            useDev = view.FindViewById<RadioGroup>(Resource.Id.useDev);

            // Private preferences belong to the host activity, so the saved user and server
            // persist only for that activity.
            pref = Activity.GetPreferences(FileCreationMode.Private);
            string savedUser = pref.GetString("CurrentUser", String.Empty);
            user.Text = savedUser;

            // The stored URL picks the checked button: one known URL checks stage, another checks
            // qa, and anything else, including the default when nothing is stored, checks prod.
            string server = pref.GetString("ServerEnv", "https://wsvc.example/");

            if (server == "http://wsvc.qa.example/")
            {
                useDev.Check(Resource.Id.stage);
            }
            else if (server == "http://qts-wsvc.example/")
            {
                useDev.Check(Resource.Id.qa);
            }
            else
            {
                useDev.Check(Resource.Id.prod);
            }

            // Done on the password keyboard logs in like the button, and only when both fields are
            // non-empty; empty input is ignored without a message.
            pw.EditorAction += (sender, e) =>
            {
                if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {

                    if (!string.IsNullOrEmpty(user.Text) && !string.IsNullOrEmpty(pw.Text))
                    {
                        DoLogin();
                    }
                }
            };

            Dialog.SetOnKeyListener(this);

            // The root view passes every touch to this detector, which calls back into the gesture
            // methods below.
            gestureDetector = new GestureDetector(this);
            view.SetOnTouchListener(this);

            Button login = view.FindViewById<Button>(Resource.Id.login);
            login.Click += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(user.Text) && !string.IsNullOrEmpty(pw.Text))
                {
                    DoLogin();
                }
            };

            return view;
        }

        private void DoLogin()
        {
            edit = pref.Edit();
            edit.PutString("CurrentUser", user.Text);
            edit.Commit();

            // Maps the checked button to the global base URL before authenticating, using the same
            // URLs that chose the button when the dialog opened.
            switch (useDev.CheckedRadioButtonId)
            {
                case Resource.Id.stage:
                    Global.BaseUrl = "http://wsvc.qa.example/";
                    break;
                case Resource.Id.qa:
                    Global.BaseUrl = "http://qts-wsvc.example/";
                    break;
                default:
                    Global.BaseUrl = "https://wsvc.example/";
                    break;
            }

            Authenticate();
        }

        private async void Authenticate()
        {
            HUD.Show("Authenticating...", -1, MaskType.None);
            // The HUD stays up until the remote check returns; success tells only whether the
            // credentials were accepted.
            bool success = await Login.Authenticate(user.Text, pw.Text, App.GetDevice());
            HUD.Dismiss();

            if (success)
            {
                
                // The upload session resumes before the credentials are stored, using the activity
                // the dialog is attached to.
                PhotoUploadService.ResumeSession(this.Activity);
                
                edit.PutString("CurrentPassword", pw.Text);
                Global.CurrentUserPassword = pw.Text;

                // The server is committed only after success, so a failed attempt leaves the
                // stored server unchanged, while the user name was already committed in DoLogin.
                edit.PutString("ServerEnv", Global.BaseUrl);
                edit.Commit();

                if (ValueChanged != null)
                    ValueChanged(this, "OK");
            }
            else
            {
                Utils.DisplayGlobalErrorMessage();
            }
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
        }

        public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent ev)
        {
            if (keyCode == Keycode.Back && !IsCancelable)
            {
                return true;
            }
            return false;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            gestureDetector.OnTouchEvent(e);
            // Returning true keeps the root view receiving the whole touch stream, which the
            // detector needs to recognize flings and taps.
            return true;
        }

        #region IOnGestureListener implementation

        public bool OnDown(MotionEvent e)
        {
            // Returning true from OnDown lets the detector keep following the gesture, so OnFling
            // and OnSingleTapUp are delivered.
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // A fling that stays within the off-path limit vertically counts as horizontal: a
            // right swipe starts the series and its timer, and a left swipe is good only directly
            // after it.
            if (Math.Abs(e1.GetY() - e2.GetY()) <= App.SWIPE_MAX_OFF_PATH)
            {
                // Horizontal
                if (e1.GetX() - e2.GetX() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > App.SWIPE_THRESHOLD_VELOCITY)
                {
                    // Swipe Left
                    swipeIsGood = priorDirection == 0;
                    priorDirection = 1;
                }
                else if (e2.GetX() - e1.GetX() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityX) > App.SWIPE_THRESHOLD_VELOCITY)
                {
                    // Swipe Right
                    startSwipe = DateTime.Now;
                    priorDirection = 0;
                }
                System.Console.WriteLine("Swipe:" + e1.GetX() + "," + e2.GetX() + ", direction = " + priorDirection + ", good?" + swipeIsGood);
            }
            else if (Math.Abs(e1.GetX() - e2.GetX()) <= App.SWIPE_MAX_OFF_PATH && priorDirection >= 1)
            {
                // Vertical
                if (e1.GetY() - e2.GetY() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityY) > App.SWIPE_THRESHOLD_VELOCITY)
                {
                    // An upward swipe is good only directly after the left swipe.
                    swipeIsGood = priorDirection == 1;
                    priorDirection = 2;
                }
                else if (e2.GetY() - e1.GetY() > App.SWIPE_MIN_DISTANCE && Math.Abs(velocityY) > App.SWIPE_THRESHOLD_VELOCITY && swipeIsGood)
                {
                    // For example, right at 0 s, then left, then up, then down at 2.5 s toggles
                    // the radio group; the same down at 3.2 s does nothing.
                    TimeSpan dif = DateTime.Now - startSwipe;
                    System.Console.WriteLine("total time:" + dif.TotalSeconds);
                    if (dif.TotalSeconds < 3)
                        useDev.Visibility = useDev.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
                }
                System.Console.WriteLine("Swipe V:" + e1.GetY() + "," + e2.GetY() + ", direction = " + priorDirection + ", good?" + swipeIsGood);
            }

            return true;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return true;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            // Taps
            long tapGesture = SystemClock.UptimeMillis();
            // Each tap is measured against the previous one, not against the first of the series.
            long tapTimeDifference = tapGesture - lastTapGesture;

            if (tapTimeDifference > GestureTimeout)
            {
                tapCount = 0;
            }

            lastTapGesture = tapGesture;

            // Example: taps at 0, 800, 1600, 2400 and 3200 ms each come within 2000 ms of the
            // last, so the fifth shows the radio group and the count restarts.
            if (++tapCount >= MinTapCount)
            {
                useDev.Visibility = ViewStates.Visible;
                tapCount = 0;
            }

            // Returning false leaves the tap unconsumed by this handler.
            return false;
        }

        #endregion
    }
}
