using Android.Content;
using Android.Util;
using Android.Webkit;
using Com.Elnonix.Richpush;

namespace Com.Elnonix.Widget {
    public partial class UAWebView {}
}
