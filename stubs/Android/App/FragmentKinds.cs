// Stand-in for the Android SDK (Mono.Android): DialogFragment and ListFragment.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

    public class DialogFragment : Fragment, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
    {
        bool dismissed = true, viewDestroyed, shownByMe;

        public DialogFragment() { }
        public DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool IsCancelable { get => Cancelable; set { Cancelable = value; Dialog?.SetCancelable(value); } }
        public bool ShowsDialog { get; set; } = true;
        public int Theme { get; private set; }

        public void SetStyle(DialogFragmentStyle style, int theme) => Theme = theme;

        public void Show(FragmentManager manager, string tag)
        {
            dismissed = false; shownByMe = true;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            dismissed = false; shownByMe = true;
            return transaction.Add(this, tag).Commit();
        }

        public virtual void Dismiss() => DismissInternal(false);
        public virtual void DismissAllowingStateLoss() => DismissInternal(true);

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

    public class ListFragment : Fragment
    {
        ListView list;
        IListAdapter adapter;

        public ListFragment() { }

        public ListView ListView => list;
        public IListAdapter ListAdapter { get => adapter; set { adapter = value; if (list != null) list.Adapter = value; } }
        public int SelectedItemPosition => list?.SelectedItemPosition ?? -1;
        public long SelectedItemId => list?.SelectedItemId ?? -1;
        public void SetSelection(int position) => list?.SetSelection(position);
        public void SetListShown(bool shown) { }
        public void SetEmptyText(string text) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new ListView(Activity) { Id = Android.Resource.Id.List };

        public virtual void OnListItemClick(ListView l, View v, int position, long id) { }

        internal override void AfterCreateView(View view)
        {
            list = view as ListView ?? view?.FindViewById(Android.Resource.Id.List) as ListView
                ?? throw new InvalidOperationException("Your content must have a ListView whose id attribute is 'android.R.id.list'");
            list.ItemClick += (s, e) => OnListItemClick(list, e.View, e.Position, e.Id);
            if (adapter != null) list.Adapter = adapter;
        }

        internal override void AfterDestroyView() { list = null; }
    }
}
