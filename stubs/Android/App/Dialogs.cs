// Stand-in for the Android SDK (Mono.Android): dialogs (Dialog, AlertDialog and its Builder, ProgressDialog, DatePickerDialog, TimePickerDialog).
// A shown dialog is listed in Device.Shown until dismissed; Press(text) and PickItem(position) answer it as a tap would.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal bool cancelable = true;
        bool created;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;
        IDialogInterfaceOnKeyListener keyListener;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int theme) { Context = context; Window = new Window(context); }

        public Context Context { get; }
        public Window Window { get; }
        public string Title { get; private set; }
        public bool IsShowing { get; private set; }
        /// <summary>The dialog's content view (null when it has none).</summary>
        public View ContentView { get; private set; }
        public Activity OwnerActivity { get; set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void SetTitle(string title) => Title = title;
        public virtual void SetContentView(View view) { ContentView = view; Window.SetContentView(view); }
        public void SetCancelable(bool flag) => cancelable = flag;
        /// <summary>
        /// The flag is ignored in this stub, unlike Android, where it decides whether a touch
        /// outside the dialog's window cancels it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;
        public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) => keyListener = listener;

        internal void EnsureCreated()
        {
            if (created) return;
            created = true;
            OnCreate(null);
        }

        public virtual void Show()
        {
            if (IsShowing) return;
            EnsureCreated();
            IsShowing = true;
            OnStart();
            if (!Device.Shown.Contains(this)) Device.Shown.Add(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// IsShowing stays true here, so a later Show returns at once and the dialog is not listed
        /// in Device.Shown again, unlike Android, where show after hide makes the same dialog
        /// visible again.
        /// </summary>
        public virtual void Hide()
        {
            Device.Shown.Remove(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) { Device.Shown.Remove(this); return; }
            IsShowing = false;
            Device.Shown.Remove(this);
            OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
            dismissListener?.OnDismiss(this);
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            cancelListener?.OnCancel(this);
            Dismiss();
        }

        /// <summary>The back key pressed while the dialog is shown: the key listener first, then cancel if cancelable.</summary>
        public virtual void OnBackPressed()
        {
            // Only the Up event of the back key reaches the key listener in this stub, unlike
            // Android, where the listener gets both the Down and the Up event.
            var back = new KeyEvent(KeyEventActions.Up, Keycode.Back);
            if (keyListener != null && keyListener.OnKey(this, Keycode.Back, back)) return;
            if (KeyPress != null) { var e = new DialogKeyEventArgs(true, Keycode.Back, back); KeyPress(this, e); if (e.Handled) return; }
            if (cancelable) Cancel();
        }
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
        public bool Handled { get; set; }
        public Keycode KeyCode { get; }
        public KeyEvent Event { get; }
    }

    public class AlertDialog : Dialog
    {
        internal readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener)> buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>, IDialogInterfaceOnClickListener)>();
        internal string[] items;
        internal IListAdapter adapter;
        internal bool singleChoice;
        internal EventHandler<DialogClickEventArgs> itemHandler;
        internal IDialogInterfaceOnClickListener itemListener;

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public int CheckedItem { get; private set; } = -1;
        /// <summary>Button texts, positive first.</summary>
        public IList<string> ButtonTexts => buttons.Values.Select(b => b.text).ToList();
        /// <summary>The list's rows (SetItems, SetSingleChoiceItems or an adapter's items).</summary>
        public IList<string> Items => items != null ? items.ToList()
            : adapter != null ? Enumerable.Range(0, adapter.Count).Select(i => adapter.GetItem(i)?.ToString()).ToList() : new List<string>();

        public void SetMessage(string message) => Message = message;
        public void SetView(View view) => SetContentView(view);

        /// <summary>Taps the button whose text is given (case-insensitive); false when there is none.</summary>
        public bool Press(string text)
        {
            foreach (var p in buttons)
                if (string.Equals(p.Value.text, text, StringComparison.OrdinalIgnoreCase)) { Click(-p.Key); return true; }
            return false;
        }

        /// <summary>Taps a list row: its handler runs; a plain list closes the dialog, a single-choice list keeps it open.</summary>
        public void PickItem(int position)
        {
            if (position < 0 || position >= Items.Count) throw new ArgumentOutOfRangeException(nameof(position));
            if (singleChoice) CheckedItem = position;
            itemHandler?.Invoke(this, new DialogClickEventArgs(position));
            itemListener?.OnClick(this, position);
            if (!singleChoice) Dismiss();
        }

        internal virtual void Click(int which)
        {
            if (buttons.TryGetValue(-which, out var b))
            {
                b.handler?.Invoke(this, new DialogClickEventArgs(which));
                b.listener?.OnClick(this, which);
            }
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            View view;
            bool cancelable = true;
            string[] items;
            IListAdapter adapter;
            int checkedItem = -1;
            bool singleChoice;
            EventHandler<DialogClickEventArgs> itemHandler;
            IDialogInterfaceOnClickListener itemListener;
            IDialogInterfaceOnDismissListener dismissListener;
            IDialogInterfaceOnCancelListener cancelListener;
            readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener)> buttons = new List<(int, string, EventHandler<DialogClickEventArgs>, IDialogInterfaceOnClickListener)>();

            public Builder(Context context) { this.context = context; }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; return this; }

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener)
            {
                buttons.RemoveAll(b => b.which == which);
                buttons.Add((which, text, handler, listener));
                return this;
            }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Positive, text, handler, null);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button((int)DialogButtonType.Positive, text, null, listener);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Negative, text, handler, null);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button((int)DialogButtonType.Neutral, text, handler, null);

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { this.items = items; itemHandler = handler; singleChoice = false; return this; }

            public AlertDialog Create()
            {
                var d = new AlertDialog(context);
                d.SetTitle(title);
                d.SetMessage(message);
                if (view != null) d.SetView(view);
                d.SetCancelable(cancelable);
                d.items = items; d.adapter = adapter; d.singleChoice = singleChoice; d.CheckedItem = checkedItem;
                d.itemHandler = itemHandler; d.itemListener = itemListener;
                foreach (var b in buttons) d.buttons[-b.which] = (b.text, b.handler, b.listener);
                if (dismissListener != null) d.SetOnDismissListener(dismissListener);
                if (cancelListener != null) d.SetOnCancelListener(cancelListener);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }

        public bool Indeterminate { get; set; } = true;

        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false, false);
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.Indeterminate = indeterminate;
            d.SetCancelable(cancelable);
            d.Show();
            return d;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> callback;
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            callback = callBack;
            UpdateDate(year, monthOfYear, dayOfMonth);
            buttons[-(int)DialogButtonType.Positive] = ("Set", null, null);
            buttons[-(int)DialogButtonType.Negative] = ("Cancel", null, null);
        }

        public int Year { get; private set; }
        /// <summary>Zero-based, as Android's.</summary>
        public int MonthOfYear { get; private set; }
        public int DayOfMonth { get; private set; }
        public void UpdateDate(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }

        /// <summary>Sets the picker to the date and taps Set.</summary>
        public void Pick(DateTime date) { UpdateDate(date.Year, date.Month - 1, date.Day); Click((int)DialogButtonType.Positive); }

        internal override void Click(int which)
        {
            if (which == (int)DialogButtonType.Positive) callback?.Invoke(this, new DateSetEventArgs(Year, MonthOfYear, DayOfMonth));
            base.Click(which);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Year = year; MonthOfYear = monthOfYear; DayOfMonth = dayOfMonth; }
            public int Year { get; }
            public int MonthOfYear { get; }
            public int DayOfMonth { get; }
            public DateTime Date => new DateTime(Year, MonthOfYear + 1, DayOfMonth);
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> callback;
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            callback = callBack;
            UpdateTime(hourOfDay, minute);
            Is24HourView = is24HourView;
            buttons[-(int)DialogButtonType.Positive] = ("Set", null, null);
            buttons[-(int)DialogButtonType.Negative] = ("Cancel", null, null);
        }

        public int HourOfDay { get; private set; }
        public int Minute { get; private set; }
        public bool Is24HourView { get; }
        public void UpdateTime(int hourOfDay, int minuteOfHour) { HourOfDay = hourOfDay; Minute = minuteOfHour; }

        internal override void Click(int which)
        {
            if (which == (int)DialogButtonType.Positive) callback?.Invoke(this, new TimeSetEventArgs(HourOfDay, Minute));
            base.Click(which);
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute) { HourOfDay = hourOfDay; Minute = minute; }
            public int HourOfDay { get; }
            public int Minute { get; }
        }
    }
}
