// Stand-in for the Android SDK (Mono.Android): checkable buttons (CheckBox, RadioButton, RadioGroup, Switch), ImageButton, ProgressBar.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class CompoundButton : Button, ICheckable
    {
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        bool isChecked, broadcasting;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        IOnCheckedChangeListener listener;
        internal Action<CompoundButton, bool> GroupListener;

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (broadcasting) return;
                broadcasting = true;
                try
                {
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                    listener?.OnCheckedChanged(this, value);
                    GroupListener?.Invoke(this, value);
                }
                finally { broadcasting = false; }
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        /// <summary>
        /// A disabled button returns false and does not toggle here; Android's performClick toggles
        /// regardless of the enabled state.
        /// </summary>
        public override bool PerformClick() { if (!Enabled) return false; Toggle(); base.PerformClick(); return true; }

        public Android.Graphics.Drawables.Drawable ButtonDrawable { get; private set; }
        public virtual void SetButtonDrawable(Android.Graphics.Drawables.Drawable d) { ButtonDrawable = d; }

        internal protected override void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            base.ApplyAttributes(a, inflater);
            if (a["checked"] == "true") isChecked = true;
        }

        public interface IOnCheckedChangeListener { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; private set; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RadioButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected RadioButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        // A radio button is only checked by a tap, never unchecked.
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        int checkedId = -1;
        bool updating;
        public int CheckedRadioButtonId => checkedId;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        IOnCheckedChangeListener listener;

        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            foreach (var rb in Buttons(child))
            {
                if (rb.Checked) { Uncheck(checkedId); SetCheckedId(rb.Id); }
                rb.GroupListener = OnButtonChecked;
            }
        }

        /// <summary>
        /// Radio buttons nested inside child layouts join the group here, while Android's
        /// RadioGroup only tracks radio buttons that are its direct children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<RadioButton> Buttons(View v)
        {
            if (v is RadioButton rb) { yield return rb; yield break; }
            if (v is ViewGroup g && !(v is RadioGroup)) for (int i = 0; i < g.ChildCount; i++) foreach (var b in Buttons(g.GetChildAt(i))) yield return b;
        }

        void OnButtonChecked(CompoundButton b, bool isChecked)
        {
            if (updating || !isChecked) return;
            updating = true;
            try { Uncheck(checkedId); } finally { updating = false; }
            SetCheckedId(b.Id);
        }

        void Uncheck(int id)
        {
            if (id == -1) return;
            if (FindViewById(id) is RadioButton rb) { updating = true; try { rb.Checked = false; } finally { updating = false; } }
        }

        void SetCheckedId(int id)
        {
            checkedId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
            listener?.OnCheckedChanged(this, id);
        }

        public void Check(int id)
        {
            if (id != -1 && id == checkedId) return;
            Uncheck(checkedId);
            if (id != -1 && FindViewById(id) is RadioButton rb) { updating = true; try { rb.Checked = true; } finally { updating = false; } }
            SetCheckedId(id);
        }

        internal protected override void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            base.ApplyAttributes(a, inflater);
            if (a["checkedButton"] != null) pendingChecked = ResourceNames.Resolve(a["checkedButton"]);
        }
        int pendingChecked = -1;
        protected override void OnFinishInflate() { if (pendingChecked != -1) { Check(pendingChecked); pendingChecked = -1; } }

        public interface IOnCheckedChangeListener { void OnCheckedChanged(RadioGroup group, int checkedId); }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; private set; }
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Keeps any value set, where Android clamps progress to the bar's range.
        /// </summary>
        public int Progress { get; set; }
        public bool Indeterminate { get; set; }
    }
}
