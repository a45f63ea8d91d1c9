// Stand-in for the Android SDK (Mono.Android): Android.Resource, the platform's built-in resource ids.
// The built-in layouts are made by android-views' LayoutInflater from their names (BuiltInLayouts).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332, List = 16908298, Content = 16908290, Text1 = 16908308, Text2 = 16908309;
        }
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043, SimpleListItem2 = 17367044, SimpleListItemSingleChoice = 17367055, SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049;
        }
        public sealed class Color
        {
            public const int HoloBlueBright = 17170450, HoloGreenLight = 17170452, HoloOrangeLight = 17170456, HoloRedLight = 17170454;
        }
        public sealed class Animator
        {
            public const int FadeIn = 17498112, FadeOut = 17498113;
        }
    }
}
