/*
 * Binds a list of candidate customers to list rows, bolding each candidate field that matches the
 * customer being entered. GetView inflates a row once and caches its text views in a Holder stored
 * in the row's Tag. It then formats each field through FormatField or FormatAddress, and both call
 * FuzzyEquals against the Customer property. Customer must be assigned before rows are drawn,
 * because every comparison reads it. List drives both Count and the row contents.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using LorleTro.Common;
using LorleTro.Models;
using Object = Java.Lang.Object;

namespace VinMobileA.Code.Adapters {
    public class PossibleMatchesAdapter : BaseAdapter {
        /// <summary>
        /// Backing store for List; it stays null until assigned, and Count turns that into an empty
        /// list.
        /// </summary>
        private List<Customer> _list;

        public PossibleMatchesAdapter() {}

        public List<Customer> List {
            get {
                return _list;
            }

            set {
                _list = value;
                // Assigning a new list refreshes the rows; changing the existing list in place
                // does not trigger this notification.
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The record typed in by the user that every candidate is compared with; GetView reads it
        /// for each row.
        /// </summary>
        public CustomerSave Customer { get; set; }

        /// <summary>
        /// Returns no item object; callers index List by position instead, as the item click
        /// handler does.
        /// </summary>
        public override Object GetItem(int position) {
            return null;
        }

        public override long GetItemId(int position) {
            return position;
        }

        /// <summary>
        /// With stripSymbols, every character that is not an ASCII letter or digit is removed,
        /// spaces included, so "(555) 123-4567" becomes "5551234567"; otherwise runs of spaces
        /// shrink to one. The result is trimmed and lower-cased, so "  Main  St " becomes "main
        /// st".
        /// </summary>
        private static string NormalizeForComparison(string str, bool stripSymbols) {
            if(stripSymbols) {
                str = Regex.Replace(str, @"[^A-Za-z0-9]*", string.Empty);
            }

            str = Regex.Replace(str, " +", " ");
            return str.Trim().ToLower();
        }

        private static bool FuzzyEquals(string a, string b, bool ignoreSymbols) {
            if(a == b) {
                return true;
            }

            if(a != null && b != null) {
                a = NormalizeForComparison(a, ignoreSymbols);
                b = NormalizeForComparison(b, ignoreSymbols);
                return a == b;
            }

            return false;
        }

        private static ISpanned FormatField(bool isEqual, string value) {
            // A null value shows as empty text; escaping keeps characters such as < or & from
            // being read as markup before the optional bold tag is added.
            var escaped = Html.EscapeHtml(value ?? string.Empty);
            return isEqual ? Html.FromHtml(string.Format("<b>{0}</b>", escaped)) : Html.FromHtml(escaped);
        }

        private ISpanned FormatAddress(Customer c) {
            if(c.HasAddress) {
                // The address is bolded only as a whole: all four parts must match, and a
                // difference in any one, such as the postal code alone, leaves the block plain.
                var isEqual =
                    FuzzyEquals(c.Address, Customer.Address, true) &&
                    FuzzyEquals(c.City, Customer.City, true) &&
                    FuzzyEquals(c.State, Customer.State, true) &&
                    FuzzyEquals(c.PostalCode, Customer.PostalCode, true);
                var text = string.Format("{0}<br/>{1} {2}, {3}", Html.EscapeHtml(c.Address), Html.EscapeHtml(c.City), Html.EscapeHtml(c.State), Html.EscapeHtml(c.PostalCode));
                text = isEqual ? string.Format("<b>{0}</b>", text) : text;
                return Html.FromHtml(text);
            }

            // Without an address the row still gets a line break, matching the break used inside
            // the formatted two-line address.
            return Html.FromHtml("<br/>");
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            var view = convertView;

            // A recycled row already carries its Holder, so inflation and view lookups happen only
            // for new rows.
            if(view == null) {
                var inflater = LayoutInflater.From(parent.Context);
                view = inflater.Inflate(Resource.Layout.RowCustomerResolver, parent, false);

                view.Tag = new Holder {
                    Name = view.FindViewById<TextView>(Resource.Id.Name),
                    Address = view.FindViewById<TextView>(Resource.Id.Address),
                    HomePhone = view.FindViewById<TextView>(Resource.Id.HomePhone),
                    WorkPhone = view.FindViewById<TextView>(Resource.Id.WorkPhone),
                    CellPhone = view.FindViewById<TextView>(Resource.Id.CellPhone),
                    Email1 = view.FindViewById<TextView>(Resource.Id.Email1),
                    Email2 = view.FindViewById<TextView>(Resource.Id.Email2),
                    SalesRep1 = view.FindViewById<TextView>(Resource.Id.SalesRep1),
                    SalesRep2 = view.FindViewById<TextView>(Resource.Id.SalesRep2),
                    LeadStatus = view.FindViewById<TextView>(Resource.Id.LeadStatus),
                };
            }

            var c = List[position];
            var holder = (Holder)view.Tag;

            holder.Name.TextFormatted = FormatField(FuzzyEquals(c.FullName, Customer.FullName, true), c.FullName);
            holder.Address.TextFormatted = FormatAddress(c);
            // Phones are compared with symbols stripped but shown formatted, so differently
            // punctuated copies of one number are still bolded.
            holder.HomePhone.TextFormatted = FormatField(FuzzyEquals(c.EvePhone, Customer.EvePhone, true), Utils.FormatPhone(c.EvePhone));
            holder.WorkPhone.TextFormatted = FormatField(FuzzyEquals(c.DayPhone, Customer.DayPhone, true), Utils.FormatPhone(c.DayPhone));
            holder.CellPhone.TextFormatted = FormatField(FuzzyEquals(c.CellPhone, Customer.CellPhone, true), Utils.FormatPhone(c.CellPhone));
            // E-mail comparison keeps symbols, since the @ and dots are part of the address; only
            // case and outer spaces are ignored.
            holder.Email1.TextFormatted = FormatField(FuzzyEquals(c.Email, Customer.Email, false), c.Email);
            holder.Email2.TextFormatted = FormatField(FuzzyEquals(c.EmailAlt, Customer.EmailAlt, false), c.EmailAlt);
            // The sales rep is never highlighted, and the second rep column is cleared on every
            // bind so a recycled row shows no leftover text.
            holder.SalesRep1.TextFormatted = FormatField(false, c.SalesRepFullName);
            holder.SalesRep2.Text = string.Empty;

            // Filled in with a colour and a label per lead status; Complete replaces it with plain
            // text, and a missing status shows a grey Unknown.
            var leadStatusTmpl = "<font color=\"{0}\">{1}</font>";

            if (c.LeadStatus.HasValue)
            {
                switch (c.LeadStatus.Value)
                {
                    case LeadStatusType.Active:
                        leadStatusTmpl = string.Format(leadStatusTmpl, "#00FF00", "Active");
                        break;

                    case LeadStatusType.Sold:
                        leadStatusTmpl = string.Format(leadStatusTmpl, "#0000FF", "Sold");
                        break;

                    case LeadStatusType.Lost:
                        leadStatusTmpl = string.Format(leadStatusTmpl, "#FF0000", "Lost");
                        break;

                    case LeadStatusType.Bad:
                        leadStatusTmpl = string.Format(leadStatusTmpl, "#FF0000", "Bad");
                        break;

                    case LeadStatusType.Complete:
                        leadStatusTmpl = "Complete";
                        break;
                }

            }
            else
            {
                leadStatusTmpl = string.Format(leadStatusTmpl, "#EEEEEE", "Unknown");
            }

            holder.LeadStatus.TextFormatted = Html.FromHtml(leadStatusTmpl);

            return view;
        }

        public override int Count {
            get {
                // A list that has not been assigned yet yields no rows rather than an exception.
                return List != null ? List.Count : 0;
            }
        }

        /// <summary>
        /// Derives from the Java object type so it can be stored in the view's Tag.
        /// </summary>
        private class Holder : Object {
            public TextView Name { get; set; }
            public TextView Address { get; set; }
            public TextView HomePhone { get; set; }
            public TextView WorkPhone { get; set; }
            public TextView CellPhone { get; set; }
            public TextView Email1 { get; set; }
            public TextView Email2 { get; set; }
            public TextView SalesRep1 { get; set; }
            public TextView SalesRep2 { get; set; }
            public TextView LeadStatus { get; set; }
        }
    }
}
