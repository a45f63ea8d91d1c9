// Stand-in for the Android SDK (Mono.Android): java.util.Date, milliseconds since 1970 UTC.
using System;
using Android.Runtime;

namespace Java.Util
{
    [Register("java/util/Date")]
    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
        public Date(long milliseconds) { Time = milliseconds; }
        public long Time { get; set; }
    }
}
