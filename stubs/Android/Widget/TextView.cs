// Stand-in for the Android SDK (Mono.Android): TextView, EditText, Button, CheckedTextView, keeping text and raising text events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        string text = "";
        Java.Lang.ICharSequence formatted;

        // Setting the text raises BeforeTextChanged, TextChanged and AfterTextChanged, as typing does.
        public virtual string Text
        {
            get => text;
            set { formatted = null; SetTextCore(value); }
        }
        public Java.Lang.ICharSequence TextFormatted
        {
            get => formatted ?? new Java.Lang.String(text);
            set { SetTextCore(value?.ToString()); formatted = value; }
        }
        void SetTextCore(string value)
        {
            var old = text;
            value ??= "";
            BeforeTextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(old, 0, old.Length, value.Length));
            text = value;
            TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text, 0, old.Length, text.Length));
            AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs(new Android.Text.Editable(text)));
        }
        /// <summary>
        /// The buffer type is ignored.
        /// </summary>
        public void SetText(string value, BufferType type) => Text = value;

        public string Hint { get; set; }
        public string Error { get; set; }

        public event EventHandler<Android.Text.TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
        /// <summary>
        /// Nothing in this stub raises EditorAction, and ActionId is never set.
        /// </summary>
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public Color CurrentTextColor { get; private set; } = Color.Black;
        public void SetTextColor(Color color) { CurrentTextColor = color; }
        public float TextSize { get; set; } = 14;
        public Typeface Typeface { get; private set; }
        public TypefaceStyle TypefaceStyle { get; private set; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; TypefaceStyle = style; }
        /// <summary>
        /// The unit is ignored and the size is kept as given, where Android converts it to pixels
        /// and reports TextSize in pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { TextSize = size; }
        public PaintFlags PaintFlags { get; set; }
        public GravityFlags Gravity { get; set; }
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        public void SetSingleLine() { SetSingleLine(true); }
        public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; }
        public int MaxLines { get; set; } = int.MaxValue;
        public void SetLines(int lines) { MaxLines = lines; }
        public void SetHeight(int pixels) { Height = pixels; }
        public int TextAppearance { get; private set; }
        /// <summary>
        /// Only the id is kept; Android applies the style's colour, size and typeface to the text.
        /// </summary>
        public void SetTextAppearance(Context context, int resId) { TextAppearance = resId; }
        public Android.Text.Layout Layout => new Android.Text.Layout(TextSize);

        internal protected override void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            base.ApplyAttributes(a, inflater);
            if (a["text"] != null) text = inflater.ResolveText(a["text"]) ?? "";
            if (a["hint"] != null) Hint = inflater.ResolveText(a["hint"]);
            if (a["singleLine"] == "true" || a["lines"] == "1") MaxLines = 1;
        }

        public enum BufferType { Normal = 0}
        public class EditorActionEventArgs : EventArgs
        {
            public ImeAction ActionId { get; private set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
        internal protected override void ApplyAttributes(XmlAttributeSet a, LayoutInflater inflater)
        {
            base.ApplyAttributes(a, inflater);
            if (a["checked"] == "true") Checked = true;
        }
    }
}
