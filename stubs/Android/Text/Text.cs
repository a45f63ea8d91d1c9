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

    [Flags] public enum SpanTypes { }

    // Text with its spans kept beside it (start, end, span object).
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        public readonly List<(Java.Lang.Object span, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();
        public SpannableString(string text) { this.text = text ?? ""; }
        public char CharAt(int index) => text[index];
        public int Length() => text.Length;
        public override string ToString() => text;
        /// <summary>
        /// Only appends the span; flags are ignored and start and end go unchecked, where Android
        /// throws for bounds outside the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { Spans.Add((what, start, end)); }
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
        /// <summary>
        /// Returns plain text without spans: unlike Android's Html.fromHtml, bold, italic, links
        /// and images leave no style or span behind.
        /// </summary>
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
        public static string EscapeHtml(string text) => WebUtility.HtmlEncode(text ?? "");
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            readonly string name;
            TruncateAt(string name) { this.name = name; }
            public static readonly TruncateAt End = new TruncateAt("END");
            public override string ToString() => name;
        }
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
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
}

namespace Android.Text.Util
{
    public enum MatchOptions { }
}
