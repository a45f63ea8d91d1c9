/*
 * Supplies the rows of the sidebar menu list. Each row is inflated from a shared layout, or reused
 * when the list passes in a recycled view. The row then gets the label at its position and, for
 * positions 0 to 4, a fixed icon.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace VinMobileA
{
    public class SidebarAdapter : ArrayAdapter<string>
    {
        /// <summary>
        /// The constructor overwrites this with the caller's array, so the row labels always come
        /// from the caller. The base adapter gets that same array.
        /// </summary>
        private string[] items = new string[] { "VinDash", "Customers", "Inventory", "Notifications", "Settings", "Change User", "Help" };

        public SidebarAdapter(Context context, int textViewResourceId, string[] _items)
            : base(context, textViewResourceId, _items) 
        {
            this.items = _items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {            
                View v = convertView;
                if (v == null)
                {
                    var vi = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
                    // Inflated without a parent, so the row is not attached here and the list view
                    // adds it itself.
                    v = vi.Inflate(Resource.Layout.menu_context, null);
                }
                var text = v.FindViewById<TextView>(Resource.Id.menu_text);
                // Position indexes the array directly. This stays in range because the base
                // adapter's count comes from the same array.
                text.Text = items[position];
                var icon = v.FindViewById<ImageView>(Resource.Id.menu_icon);
                // Positions beyond 4 show no icon, so a recycled row's icon is cleared.
                switch (position)
                {
                    case 0:
                        icon.SetImageResource(Resource.Drawable.VinDashSidebar_OPT);
                        break;
                    case 1:
                        icon.SetImageResource(Resource.Drawable.Customer);
                        break;
                    case 2:
                        icon.SetImageResource(Resource.Drawable.VINScan);
                        break;
                    case 3:
                        icon.SetImageResource(Resource.Drawable.Notifications);
                        break;
                    case 4:
                        icon.SetImageResource(Resource.Drawable.settings_Opt);
                        break;
                    default:
                        icon.SetImageDrawable(null);
                        break;
                }
                return v;
        }
    }
}
