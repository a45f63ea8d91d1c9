/*
 * Carries one dashboard tile's data as public fields with no behavior or checks: LabelId and
 * ImageId, an integer Value and LabelText.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Support.V4.App;
using Java.Lang;
using LorleTro.Models;
using LorleTro.Common;

namespace VinMobileA.Views.Dashboard
{
    /// <summary>
    /// Plain data for one dashboard tile.
    /// </summary>
    public class DashboardItem
    {
        public int LabelId;
        public int ImageId;
        public int Value;
        public string LabelText;
    }
}
