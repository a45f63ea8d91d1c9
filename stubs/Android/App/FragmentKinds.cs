// Stand-in for the Android SDK (Mono.Android): DialogFragment and ListFragment.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        bool dismissed = true, viewDestroyed, shownByMe;

        public DialogFragment() { }
        public DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        /// <summary>
        /// Setting Cancelable here only stores the value, which reaches the dialog in
        /// AfterActivityCreated; in Android, setting it also updates a dialog that already exists.
        /// </summary>
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public int Theme { get; private set; }

        public int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false; shownByMe = true;
            return transaction.Add(this, tag).Commit();
        }

        public virtual void Dismiss() => DismissInternal(false);

        void DismissInternal(bool allowStateLoss)
        {
            if (dismissed) return;
            dismissed = true;
            shownByMe = false;
            Dialog?.Dismiss();
            viewDestroyed = true;
            if (FragmentManager != null)
            {
                var ft = FragmentManager.BeginTransaction().Remove(this);
                if (allowStateLoss) ft.CommitAllowingStateLoss(); else ft.Commit();
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity, Theme);
        public virtual void OnCancel(IDialogInterface dialog) { }
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!viewDestroyed) DismissInternal(true);
        }

        internal override View PerformCreateView(LayoutInflater inflater, ViewGroup container)
        {
            if (containerId != 0) ShowsDialog = false;
            if (!ShowsDialog) return base.PerformCreateView(inflater, container);
            // The dialog is always built with a null saved state, unlike Android, which passes the
            // fragment's saved instance state to OnCreateDialog.
            Dialog = OnCreateDialog(null);
            viewDestroyed = false;
            return OnCreateView(inflater, null, null);
        }

        internal override void AfterActivityCreated()
        {
            if (!ShowsDialog || Dialog == null) return;
            if (View != null) Dialog.SetContentView(View);
            Dialog.OwnerActivity = Activity;
            Dialog.SetCancelable(Cancelable);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        internal override void AfterStart()
        {
            if (Dialog != null) { viewDestroyed = false; dismissed = false; Dialog.Show(); }
        }

        internal override void BeforeStop() => Dialog?.Hide();

        internal override void AfterDestroyView()
        {
            if (Dialog == null) return;
            viewDestroyed = true;
            Dialog.Dismiss();
            Dialog = null;
        }
    }
}
