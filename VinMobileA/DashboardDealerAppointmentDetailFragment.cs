/*
 * Shows one dealer appointment: customer name, time, type, description, assigned user and notes,
 * plus buttons that change its status. The caller must set Appointment before the view is created,
 * since OnCreateView reads it at once. After inflating, OnCreateView starts an async load of the
 * full Customer by the appointment's global customer ID; on success LoadData fills phone, email
 * and address fields and wires up their call, email and map actions. Each status button sends the
 * change to the server through UpdateStatus, and only after success updates the local status code,
 * which SetStatusImage maps to the status icon.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using LorleTro.Common;
using LorleTro.Enums;
using LorleTro.Models;
using LorleTro.Models.DashboardObjects;
using Appointment = LorleTro.Models.DashboardObjects.Appointment;

namespace VinMobileA
{
    public class DashboardDealerAppointmentDetailFragment : Fragment
    {
        /// <summary>
        /// Kept so LoadData, which finishes after OnCreateView returns, and SetStatusImage can find
        /// child views.
        /// </summary>
        private View view;
        public Appointment Appointment;
        public Customer Customer;

        public DashboardDealerAppointmentDetailFragment()
            : base()
        {
        }

        #region Events and Handlers

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // While the back stack is being cleared, no layout is inflated and the fragment shows
            // nothing.
            if (App.BackStackClearInProgress)
            {
                return null;
            }

            view = inflater.Inflate(Resource.Layout.dashboard_dealer_appointment_detail_fragment, container, false);
            Activity.ActionBar.Title = "Detail";
            Activity.ActionBar.NavigationMode = Android.App.ActionBarNavigationMode.Standard;

            TextView textCustomerName = view.FindViewById<TextView>(Resource.Id.textCustomerName);
            textCustomerName.Text = Appointment.FullName;
            // Tapping the name opens that customer's dashboard, pushed through Utils.PushFragment
            // with the same global customer ID.
            textCustomerName.Click += delegate
            {
                CustomerDashboardFragment dashboard = new CustomerDashboardFragment();
                dashboard.GlobalCustomerId = Appointment.GlobalCustomerId;
                Utils.PushFragment(FragmentManager, dashboard, true);
            };

            view.FindViewById<TextView>(Resource.Id.textTimeDate).Text = Appointment.StartTime.ToLongDateString() + " at " + Appointment.StartTime.ToShortTimeString();
            view.FindViewById<TextView>(Resource.Id.textAppointmentTypeName).Text = Appointment.AppointmentTypeName;
            view.FindViewById<TextView>(Resource.Id.textDescription).Text = Appointment.Description;
            view.FindViewById<TextView>(Resource.Id.textUser).Text = Appointment.UserFirstName + " " + Appointment.UserLastName;
            view.FindViewById<TextView>(Resource.Id.textNotes).Text = Appointment.Notes;
            // Each button passes its own status value; the handler ignores the tag argument.
            Utils.HandleTouch(view, Resource.Id.btnConfirmed, (tag) => UpdateStatus(APPOINTMENT_STATUS.CONFIRM));
            Utils.HandleTouch(view, Resource.Id.btnComplete, (tag) => UpdateStatus(APPOINTMENT_STATUS.COMPLETE));
            Utils.HandleTouch(view, Resource.Id.btnCancel, (tag) => UpdateStatus(APPOINTMENT_STATUS.CANCEL));
            Utils.HandleTouch(view, Resource.Id.btnMissed, (tag) => UpdateStatus(APPOINTMENT_STATUS.MISSED));

            // Started without waiting, so the appointment fields show at once and the contact
            // fields fill in when the customer arrives.
            LoadData();

            return view;
        }

        /// <summary>
        /// Turns the search menu back on through the root MainActivity before the base resume.
        /// </summary>
        public override void OnResume()
        {
            (App.RootActivity as MainActivity).ShowHideSearchMenu(true);
            base.OnResume();
        }

        #endregion Events and Handlers

        private async void LoadData()
        {
            XHUD.HUD.Show("Getting Data", -1);

            // The progress HUD is dismissed straight after the await whether or not a customer
            // came back.
            Customer customer = await Customer.Load(Appointment.GlobalCustomerId);

            XHUD.HUD.Dismiss();

            // A null result means the load failed, and the else branch passes this to
            // Utils.RestFailureCheck.
            if (customer != null)
            {
                Customer = customer;
                TextView textPhone = view.FindViewById<TextView>(Resource.Id.textPhone);
                TextView textMobile = view.FindViewById<TextView>(Resource.Id.textMobile);
                TextView textOtherPhone = view.FindViewById<TextView>(Resource.Id.textOtherPhone);
                // textPhone shows and dials the evening number, textOtherPhone the day number.
                textPhone.Text = Utils.FormatPhone(Customer.EvePhone);
                textOtherPhone.Text = Utils.FormatPhone(Customer.DayPhone);
                textMobile.Text = Utils.FormatPhone(Customer.CellPhone);
                // When calls are not allowed, every number is struck through and no tap handlers
                // are attached.
                if (Customer.DoNotCall)
                {
                    textPhone.PaintFlags = textPhone.PaintFlags | PaintFlags.StrikeThruText;
                    textMobile.PaintFlags = textMobile.PaintFlags | PaintFlags.StrikeThruText;
                    textOtherPhone.PaintFlags = textOtherPhone.PaintFlags | PaintFlags.StrikeThruText;
                }
                else if (!Customer.DoNotCall)
                {
                    // Tap-to-call is wired only when the device can place calls or call tracking
                    // is turned on; otherwise the numbers show as plain text.
                    if (App.HasTelephony || Global.CallTrackingEnabled)
                    {
                        textPhone.Click += delegate { Utils.CallPhone(Customer, Customer.PhoneNumberType.Evening); };
                        textOtherPhone.Click += delegate { Utils.CallPhone(Customer, Customer.PhoneNumberType.Day); };
                        textMobile.Click += delegate { Utils.CallPhone(Customer, Customer.PhoneNumberType.Cell); };
                    }
                }

                TextView textEmail = view.FindViewById<TextView>(Resource.Id.textEmail);
                textEmail.Text = Customer.Email;
                // Email follows the same rule as phones: strike-through when emailing is not
                // allowed, otherwise tapping opens the send-email flow for this customer and lead.
                if (Customer.DoNotEmail)
                {
                    textEmail.PaintFlags = textEmail.PaintFlags | PaintFlags.StrikeThruText;
                }
                else
                {
                    textEmail.Click += delegate { Utils.SendEmail(FragmentManager, Customer.GlobalCustomerID, Customer.AutoLeadId, -1, 0, Customer.FirstName + " " + Customer.LastName, Customer.Email, string.Empty, string.Empty); };
                }
                TextView textAddress = view.FindViewById<TextView>(Resource.Id.textAddress);
                string address = Customer.Address;
                // The line break is added only if a second line will follow; a street with no
                // city, state or postal code gets no trailing break.
                if (!string.IsNullOrEmpty(Customer.Address))
                {
                    if (!string.IsNullOrEmpty(Customer.City) || !string.IsNullOrEmpty(Customer.State) || !string.IsNullOrEmpty(Customer.PostalCode))
                    {
                        address += "\r\n";
                    }
                }
                // With "1 Main St", "Austin", "TX" and "78701" the result is "1 Main St\r\nAustin,
                // TX 78701".
                address += (!string.IsNullOrEmpty(Customer.City) ? Customer.City + ", " : string.Empty) + Customer.State;
                // The postal code is appended only when something came before it, so a customer
                // with only a postal code gets an empty address.
                if (address != string.Empty)
                {
                    address += " " + Customer.PostalCode;
                }

                textAddress.Text = address;
                // The handler captures the built address string, so the map gets exactly the text
                // shown.
                textAddress.Click += delegate
                {
                    // Without Google Play services the tap does nothing and the map activity is
                    // not started.
                    if (!Utils.IsGooglePlayServiceAvailable())
                        return;
                    Intent intent = new Intent(Activity, typeof(MapActivity));
                    intent.PutExtra("Address",address);
                    intent.PutExtra("MarkerTitle", Customer.FirstName + " " + Customer.LastName);
                    StartActivity(intent);
                };

                // The status icon is set only after the customer loads, so a failed load leaves
                // the layout's default image.
                SetStatusImage();
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        private async void UpdateStatus(APPOINTMENT_STATUS status)
        {
            string statusText = "Appointment ";
            XHUD.HUD.Show("Updating appointment...", -1);
            bool updated = await Appointment.UpdateStatus(status, Appointment.GlobalCustomerAppointmentId);
            XHUD.HUD.Dismiss();
            // The local status and message change only when the server reports success; a failed
            // update shows nothing beyond the dismissed HUD.
            if (updated)
            {
                switch (status)
                {
                    case APPOINTMENT_STATUS.CONFIRM:
                        statusText += "Confirmed";
                        // These single-letter codes are the ones SetStatusImage switches on, so
                        // the two must stay in step.
                        Appointment.Status = "A";
                        // Setting ConfirmedUTC is what makes SetStatusImage choose the confirmed
                        // icon over the plain confirm icon.
                        Appointment.ConfirmedUTC = DateTime.UtcNow.ToString();
                        break;
                    case APPOINTMENT_STATUS.COMPLETE:
                        statusText += "Completed";
                        Appointment.Status = "C";
                        break;
                    case APPOINTMENT_STATUS.CANCEL:
                        statusText += "Cancelled";
                        Appointment.Status = "I";
                        break;
                    case APPOINTMENT_STATUS.MISSED:
                        statusText += "Missed";
                        Appointment.Status = "M";
                        break;
                }
            }

            if (updated)
            {
                SetStatusImage();
                Utils.DisplayGlobalMessage(statusText);
            }
        }

        private void SetStatusImage()
        {
            // Any status not listed below, "C" included, shows the open icon.
            int drawable = Resource.Drawable.appointment_status_open;
            switch (Appointment.Status)
            {
                case "I":
                    drawable = Resource.Drawable.appointment_status_cancelled;
                    break;
                case "M":
                    drawable = Resource.Drawable.appointment_status_missed;
                    break;
                case "A":
                    // "A" without a confirmation time shows the confirm icon; once ConfirmedUTC
                    // has a value, it shows the confirmed one.
                    if (!string.IsNullOrEmpty(Appointment.ConfirmedUTC))
                    {
                        drawable = Resource.Drawable.appointment_status_confirmed;
                    }
                    else
                    {
                        drawable = Resource.Drawable.appointment_status_confirm;
                    }
                    break;
                case "C":
                    drawable = Resource.Drawable.appointment_status_open;
                    break;
            }

            view.FindViewById<ImageView>(Resource.Id.imageStatus).SetImageResource(drawable);
        }
    }
}
