using Android.App;
using Android.OS;
using Android.Views;

namespace VinMobileA
{
    /// <summary>
    /// Full-screen pager over the gallery's photos, one zoomable page per URL, opened at PhotoIndex.
    /// </summary>
    public class PhotoSwipeFragment : Fragment
    {
        public string[] ImageUrls { get; set; }
        public int PhotoIndex { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var pager = new ImageViewTouchViewPager(Activity);
            pager.Adapter = new ImageSlideAdapter(Activity, ImageUrls ?? new string[0]);
            pager.CurrentItem = PhotoIndex;
            return pager;
        }
    }
}
