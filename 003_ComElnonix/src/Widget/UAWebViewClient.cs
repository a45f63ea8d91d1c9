namespace Com.Elnonix.Widget {
    public partial class UAWebViewClient {}
}
