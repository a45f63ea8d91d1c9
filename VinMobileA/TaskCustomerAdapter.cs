/*
 * Binds TaskCustomer items to the TaskCustomerRow layout for a ListView. It reuses recycled rows
 * and sets the customer name, the lead status and a labelled lead age.
 */
using System.Collections.Generic;
using LorleTro.Models;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace VinMobileA
{
    public class TaskCustomerAdapter : ArrayAdapter<TaskCustomer>
    {
        private List<TaskCustomer> items;

        /// <summary>
        /// The context must be an Activity, since it is cast to one for Owner.
        /// </summary>
        public TaskCustomerAdapter(Context context, int textViewResourceId, List<TaskCustomer> _items)
            : base(context, textViewResourceId, _items)
        {
            this.Owner = (Activity)context;
            this.items = _items;
        }
        public Activity Owner { get; set; }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                LayoutInflater vi = (LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService);
                view = vi.Inflate(Resource.Layout.TaskCustomerRow, null);
            }

            var item = items[position];
            view.FindViewById<TextView>(Resource.Id.text_customerName).Text = item.CustomerFullName;
            view.FindViewById<TextView>(Resource.Id.text_leadStatus).Text = item.LeadStatus;
            // Uses string concatenation, so a null LeadAge shows as just "Lead Age: ".
            view.FindViewById<TextView>(Resource.Id.text_leadAge).Text = "Lead Age: " + item.LeadAge;
            return view;
        }
    }
}
