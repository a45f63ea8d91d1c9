// Stand-in for the Android SDK (Mono.Android): Android.Resource, the platform's built-in resource ids.
// The built-in layouts are made by android-views' LayoutInflater from their names (BuiltInLayouts).
namespace Android
{
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Home = 16908332, List = 16908298, Content = 16908290, Empty = 16908292, Text1 = 16908308, Text2 = 16908309;
        }
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043, SimpleListItem2 = 17367044, SimpleListItemChecked = 17367045, SimpleListItemSingleChoice = 17367055,
                SimpleListItemMultipleChoice = 17367056, SimpleSpinnerItem = 17367048, SimpleSpinnerDropDownItem = 17367049, SimpleDropDownItem1Line = 17367050, TestListItem = 17367052;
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
