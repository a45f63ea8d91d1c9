/*
 * Callback contracts for image double taps, confirmed single taps and page selection.
 */
namespace VinMobileA
{
    public interface IOnImageViewTouchDoubleTapListener
    {
        void onDoubleTap();
    }

    public interface IOnImageViewTouchSingleTapListener
    {
        void onSingleTapConfirmed();
    }

    public interface IOnPageSelectedListener
    {
        void OnPageSelected(int position);
    }
}
