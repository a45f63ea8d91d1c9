// Stand-in for the Android SDK (Mono.Android): java.text.SimpleDateFormat for the common pattern letters.
using System.Globalization;
using System.Text;
using Android.Runtime;

namespace Java.Text
{
    [Register("java/text/SimpleDateFormat")]
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string pattern;
        public SimpleDateFormat(string pattern) { this.pattern = pattern; }

        // y M d H h m s keep their meaning in .NET; E is the day name, a the AM/PM marker; quoted text is kept.
        public string Format(Java.Util.Date date)
        {
            var net = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                if (c == '\'') { quoted = !quoted; continue; }
                if (quoted || !char.IsLetter(c)) { net.Append('\\').Append(c); continue; }
                int n = 1;
                while (i + 1 < pattern.Length && pattern[i + 1] == c) { i++; n++; }
                net.Append(c == 'E' ? (n >= 4 ? "dddd" : "ddd") : c == 'a' ? "tt" : new string(c, n));
            }
            return date.Local.ToString(net.ToString(), CultureInfo.InvariantCulture);
        }
    }
}
