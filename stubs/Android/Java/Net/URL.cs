// Stand-in for the Android SDK (Mono.Android): java.net.URL and URLConnection over .NET's WebRequest: http (honours the process proxy) and file URLs.
using System;
using System.IO;
using System.Net;
using Android.Runtime;

namespace Java.Net
{
    [Register("java/net/URL")]
    public class URL : Java.Lang.Object
    {
        readonly Uri uri;
        public URL(string spec)
        {
            // Uri.TryCreate accepts any scheme, so an unknown protocol passes here and fails only
            // in OpenConnection, where WebRequest.Create throws NotSupportedException; Java's URL
            // constructor rejects it at once with MalformedURLException.
            if (!Uri.TryCreate(spec, UriKind.Absolute, out uri)) throw new MalformedURLException("no protocol: " + spec);
        }
        public URLConnection OpenConnection() => new URLConnection(uri);
        public override string ToString() => uri.OriginalString;
    }

    [Register("java/net/URLConnection")]
    public class URLConnection : Java.Lang.Object
    {
        readonly WebRequest request;
        WebResponse response;

        internal URLConnection(Uri uri) { request = WebRequest.Create(uri); }

        public void SetRequestProperty(string field, string newValue) => request.Headers[field] = newValue;

        // The request is sent when the body is first read.
        public Stream InputStream
        {
            get
            {
                try { response ??= request.GetResponse(); }
                catch (WebException e) { throw new Java.IO.IOException(e.Message, e); }
                return response.GetResponseStream();
            }
        }

        protected override void Dispose(bool disposing)
        {
            response?.Dispose();
            response = null;
            base.Dispose(disposing);
        }
    }

    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    [Register("java/io/IOException", DoNotGenerateAcw = true)]
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception cause) : base(message, cause) { }
    }
}
