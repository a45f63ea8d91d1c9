// Stand-in for the Android SDK (Mono.Android): Android.Text (text change events, editable and spanned text, HTML, text helpers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence { }
    public interface ISpannable : ISpanned { void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags); }
    public interface IEditable : ISpannable { }
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    [Flags] public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

    // Text with its spans kept beside it (start, end, span object).
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        public readonly List<(Java.Lang.Object span, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();
        public SpannableString(string text) { this.text = text ?? ""; }
        public SpannableString(ICharSequence text) : this(text?.ToString()) { }
        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public override string ToString() => text;
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { Spans.Add((what, start, end)); }
        public void RemoveSpan(Java.Lang.Object what) { Spans.RemoveAll(s => s.span == what); }
    }

    public class SpannedString : SpannableString
    {
        public SpannedString(string text) : base(text) { }
    }

    public class Editable : SpannableString, IEditable
    {
        public Editable(string text) : base(text) { }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount) { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; private set; }
        public int Start { get; private set; }
        public int BeforeCount { get; private set; }
        public int AfterCount { get; private set; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; private set; }
    }

    // HTML to plain text: tags dropped, <br> and block ends as new lines, entities decoded.
    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            var s = Regex.Replace(source ?? "", @"\s+", " ");
            s = Regex.Replace(s, @"<\s*(script|style)[^>]*>.*?<\s*/\s*\1\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<\s*/\s*(p|div|h[1-6]|li|tr)\s*>|<\s*p[^>]*>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", "");
            s = Regex.Replace(WebUtility.HtmlDecode(s).Replace('\u00a0', ' '), @" *\n *", "\n");
            return new SpannedString(s.Trim(' '));
        }
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
        public static string EscapeHtml(string text) => WebUtility.HtmlEncode(text ?? "");
        public static string EscapeHtml(ICharSequence text) => EscapeHtml(text?.ToString());
        public static string ToHtml(ISpanned text) => EscapeHtml(text?.ToString()).Replace("\n", "<br>\n");
    }
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(ICharSequence str) => str == null || str.Length() == 0;

        public sealed class TruncateAt : Java.Lang.Object
        {
            readonly string name;
            TruncateAt(string name) { this.name = name; }
            public static readonly TruncateAt Start = new TruncateAt("START"), Middle = new TruncateAt("MIDDLE"), End = new TruncateAt("END"), Marquee = new TruncateAt("MARQUEE");
            public override string ToString() => name;
        }
    }

    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4,
        TextVariationEmailAddress = 32, TextVariationPersonName = 96, TextVariationPassword = 128, TextVariationPostalAddress = 112, TextVariationUri = 16,
        TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288,
        NumberFlagDecimal = 8192, NumberFlagSigned = 4096
    }

    // The laid-out text of a TextView; its paint measures text.
    public class Layout : Java.Lang.Object
    {
        public Layout(float textSize) { Paint = new TextPaint { TextSize = textSize }; }
        public TextPaint Paint { get; private set; }
    }

    public class TextPaint : Android.Graphics.Paint
    {
        public float MeasureText(ICharSequence text, int start, int end) => MeasureText(text?.ToString() ?? "", start, end);
    }
}

namespace Android.Text.Style
{
    public class CharacterStyle : Java.Lang.Object { }
    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color) { ForegroundColor = color; }
        public Android.Graphics.Color ForegroundColor { get; private set; }
    }
    public class URLSpan : CharacterStyle
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; private set; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod instance = new LinkMovementMethod();
        public static IMovementMethod Instance => instance;
    }
}

namespace Android.Text.Util
{
    [Flags] public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, MapAddresses = 8, All = 15 }

    // Linkify marks links in a TextView's text; here the text is kept with its links as URL spans.
    public static class Linkify
    {
        public static bool AddLinks(Android.Widget.TextView text, MatchOptions mask)
        {
            var s = text.Text;
            var patterns = new List<(string pattern, string scheme)>();
            if (mask.HasFlag(MatchOptions.WebUrls)) patterns.Add((@"\b(https?://|www\.)[^\s<>""]+", ""));
            if (mask.HasFlag(MatchOptions.EmailAddresses)) patterns.Add((@"\b[\w.+-]+@[\w-]+(\.[\w-]+)+\b", "mailto:"));
            if (mask.HasFlag(MatchOptions.PhoneNumbers)) patterns.Add((@"\+?\(?\d{3}\)?[\s.-]?\d{3}[\s.-]?\d{4}\b", "tel:"));
            var spanned = new SpannableString(s);
            foreach (var (p, scheme) in patterns)
                foreach (Match m in Regex.Matches(s, p))
                    spanned.SetSpan(new Android.Text.Style.URLSpan(scheme + m.Value), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
            if (spanned.Spans.Count == 0) return false;
            text.TextFormatted = spanned;
            return true;
        }
    }
}
