/*
 * Binds Customer records to list rows in one of two layouts, picked by the QuickSearch flag: a
 * compact search row with address and city/state, or a fuller row with email, a phone number and
 * lead status. GetView reuses a recycled row when Android supplies one, otherwise inflates the
 * chosen layout, then fills every field on each call so that no recycled row keeps stale text or
 * colour. A row is styled as active only when the current user is a manager or admin, or is the
 * customer's current or split sales rep; otherwise it is greyed out and disabled.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using LorleTro.Models;
using System.Collections.Generic;
using Android.Text;
using LorleTro.Common;
using Android.Graphics;

namespace VinMobileA
{
    public class AddCustomerAdapter : ArrayAdapter<Customer>
    {
        /// <summary>
        /// Holds the same list object given to the base adapter; GetView reads from it by position,
        /// so it must stay in step with the base adapter's count.
        /// </summary>
        private List<Customer> items = new List<Customer>();
        /// <summary>
        /// Selects both the layout inflated for new rows and which view IDs are looked up, so it
        /// needs to be set before rows are first drawn.
        /// </summary>
        public bool QuickSearch;

        public AddCustomerAdapter(Context context, int textViewResourceId, List<Customer> items)
            : base(context, textViewResourceId, items)
        {
            this.items = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View v = convertView;
            if (v == null)
            {
                LayoutInflater vi = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                v = vi.Inflate(QuickSearch ? Resource.Layout.CustomerSearchItem : Resource.Layout.AddCustomerItem, null);
            }

            Customer item = items[position];
            // Managers and admins see every row as active; anyone else only rows where they are
            // the current or split sales rep.
            bool enabled = Global.IsManagerOrAdmin || (Global.CurrentUserId == item.CurrentSalesRepUserID || Global.CurrentUserId == item.SplitSalesRepUserID);

            TextView customerName = v.FindViewById<TextView>(QuickSearch ? Resource.Id.textCustomerName : Resource.Id.textCustomerNameAddCustomer);
            // First name is followed by a space only when it is not empty, so "Ann" and "Lee" give
            // "Ann Lee", while an empty first name gives just "Lee".
            customerName.Text = (item.FirstName != string.Empty ? item.FirstName + " " : string.Empty) + item.LastName;
            customerName.SetSingleLine();
            customerName.Ellipsize = TextUtils.TruncateAt.End;
            // The colour is set on both branches because a recycled row may carry the colour of a
            // customer drawn earlier.
            if (!enabled)
            {
                customerName.SetTextColor(Color.Rgb(128, 128, 128));
            }
            else
            {
                customerName.SetTextColor(Color.Rgb(3, 139, 217));
            }

            TextView text1 = v.FindViewById<TextView>(QuickSearch ? Resource.Id.textCustomerDetail1 : Resource.Id.textCustomerDetail1AddCustomer);
            TextView text2 = v.FindViewById<TextView>(QuickSearch ? Resource.Id.textCustomerDetail2 : Resource.Id.textCustomerDetail2AddCustomer);

            if (QuickSearch)
            {
                string cityState = item.City;
                // The comma appears only when there is a city: "Austin" and "TX" give "Austin,
                // TX", while an empty city gives "TX".
                cityState += (cityState != string.Empty ? ", " : string.Empty) + item.State;

                // Without a street address, city/state moves up to the first detail line and the
                // second is cleared, so the row has no blank gap.
                if (string.IsNullOrEmpty(item.Address))
                {
                    text1.Text = cityState;
                    text2.Text = string.Empty;
                }
                else
                {

                    text1.Text = item.Address;
                    text2.Text = cityState;
                }
                text2.Enabled = text1.Enabled = customerName.Enabled = enabled;
            }
            else
            {
                text1.Text = item.Email;
                // Shows the first phone found, trying cell, then day, then evening; with none,
                // text2 is cleared.
                if (!string.IsNullOrEmpty(item.CellPhone))
                {
                    text2.Text = Utils.FormatPhone(item.CellPhone);
                }
                else if (!string.IsNullOrEmpty(item.DayPhone))
                {
                    text2.Text = Utils.FormatPhone(item.DayPhone);
                }
                else if (!string.IsNullOrEmpty(item.EvePhone))
                {
                    text2.Text = Utils.FormatPhone(item.EvePhone);
                }
                else
                {
                    text2.Text = string.Empty;
                }
                TextView text3 = v.FindViewById<TextView>(Resource.Id.textCustomerDetail3AddCustomer);

                // This view ID exists only in the non-search layout, so it is looked up here and
                // not with text1 and text2.
                text3.Text = "Lead Status: " + item.LeadStatusTypeName;
                customerName.Enabled = text1.Enabled = text2.Enabled =
                text3.Enabled = enabled;
            }

            return v;
        }
    }
}
