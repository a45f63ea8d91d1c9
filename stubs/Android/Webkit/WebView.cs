// Stand-in for the Android SDK (Mono.Android): Android.Webkit; a WebView keeps the HTML it loads and shows its plain text.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1, NoCache = 2}

    public class WebSettings : Java.Lang.Object
    {
        public enum RenderPriority { High = 1}
        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public void SetRenderPriority(RenderPriority priority) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        protected WebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Html { get; private set; }
        // What the page shows: its HTML as plain text.
        public string PlainText => Html == null ? null : Android.Text.Html.FromHtml(Html).ToString();
        WebViewClient client;

        /// <summary>
        /// mimeType, encoding and historyUrl are ignored.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Show(baseUrl ?? "about:blank", data);
        void Show(string url, string html)
        {
            Url = url; Html = html;
            client?.OnPageStarted(this, url, null);
            client?.OnPageFinished(this, url);
        }

        /// <summary>
        /// Loads synchronously, blocking on the file or HTTP read and calling the client back
        /// before returning, where Android loads in the background; ShouldOverrideUrlLoading is
        /// never consulted.
        /// </summary>
        public void LoadUrl(string url)
        {
            // A javascript: URL goes to RunScript rather than to a script engine as on Android.
            if (url.StartsWith("javascript:")) { RunScript(url.Substring(11)); return; }
            string html = null;
            try
            {
                if (url.StartsWith("file://")) html = System.IO.File.ReadAllText(new Uri(url).LocalPath);
                else if (url.StartsWith("http")) using (var http = new System.Net.Http.HttpClient()) html = http.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception e) { html = "<html><body>Webpage not available: " + System.Net.WebUtility.HtmlEncode(e.Message) + "</body></html>"; }
            Show(url, html);
        }

        readonly System.Collections.Generic.Dictionary<string, Java.Lang.Object> interfaces = new System.Collections.Generic.Dictionary<string, Java.Lang.Object>();
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { interfaces[interfaceName] = obj; }

        // Scripts of the form Name.Method(arg, ...) calling an added interface, with number, string and
        // document.body.firstElementChild.innerHTML arguments.
        void RunScript(string script)
        {
            if (!Settings.JavaScriptEnabled) return;
            var m = Regex.Match(script.Trim().TrimEnd(';'), @"^(\w+)\.(\w+)\((.*)\)$", RegexOptions.Singleline);
            if (!m.Success || !interfaces.TryGetValue(m.Groups[1].Value, out var target)) return;
            var args = m.Groups[3].Value.Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).Select(Evaluate).ToArray();
            var method = target.GetType().GetMethods().FirstOrDefault(x => x.GetCustomAttribute<JavascriptInterfaceAttribute>() != null
                && x.GetParameters().Length == args.Length && (x.Name == m.Groups[2].Value || x.GetCustomAttributes().Any(at => at.GetType().Name == "ExportAttribute" && at.GetType().GetProperty("Name")?.GetValue(at) as string == m.Groups[2].Value)));
            if (method == null) return;
            var ps = method.GetParameters();
            var values = args.Select((a, i) => Convert(a, ps[i].ParameterType)).ToArray();
            // Android calls interface methods on a background thread, while here the call is
            // posted to the UI loop.
            Android.App.Device.Post(() => method.Invoke(target, values));
        }

        object Evaluate(string expr)
        {
            if (expr == "document.body.firstElementChild.innerHTML") return FirstChildInnerHtml(Html ?? "");
            if (expr.Length >= 2 && (expr[0] == '\'' || expr[0] == '"')) return Regex.Unescape(expr.Substring(1, expr.Length - 2));
            return expr;
        }

        static object Convert(object value, Type t)
        {
            if (t == typeof(Java.Lang.String)) return value == null ? null : new Java.Lang.String(value.ToString());
            if (t == typeof(string)) return value?.ToString();
            return System.Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        static string FirstChildInnerHtml(string html)
        {
            var body = Regex.Match(html, @"<body[^>]*>", RegexOptions.IgnoreCase);
            int pos = body.Success ? body.Index + body.Length : 0;
            var open = new Regex(@"<(\w+)[^>]*?(/?)>", RegexOptions.Singleline).Match(html, pos);
            if (!open.Success) return "";
            if (open.Groups[2].Value == "/") return "";
            var tag = open.Groups[1].Value;
            int depth = 1, start = open.Index + open.Length;
            foreach (Match t in new Regex(@"<(/?)" + tag + @"\b[^>]*>", RegexOptions.IgnoreCase).Matches(html, start))
            {
                depth += t.Groups[1].Value == "/" ? -1 : 1;
                if (depth == 0) return html.Substring(start, t.Index - start);
            }
            return html.Substring(start);
        }
    }
}
