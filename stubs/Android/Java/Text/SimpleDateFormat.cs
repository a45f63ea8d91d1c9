// Stand-in for the Android SDK (Mono.Android): java.text.SimpleDateFormat for the common pattern letters.
using System.Globalization;
using System.Text;
using Android.Runtime;

namespace Java.Text
{
    [Register("java/text/SimpleDateFormat")]
    public class SimpleDateFormat : Java.Lang.Object
    {
    }
}
