/*
 * Shows one showroom visit. It titles the screen from ReportType and fills in the customer, date,
 * salesperson and lead status. It then highlights each activity flag set on the visit. The
 * inflated root is kept in _view so that SetVisit can look up rows by id after OnCreateView has
 * assigned it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using LorleTro.Models.DashboardObjects;


namespace VinMobileA
{
    public class DashboardDealerVisitDetailFragment : Fragment
    {
        public Visit Visit;
        /// <summary>
        /// Like Visit, this must be set before the view is created, because it picks the action bar
        /// title.
        /// </summary>
        public LorleTro.Enums.DASHBOARD_REPORTS ReportType;
        /// <summary>
        /// This is assigned in OnCreateView and read by SetVisit, so SetVisit works only after
        /// inflation.
        /// </summary>
        private View _view;


        public DashboardDealerVisitDetailFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (App.BackStackClearInProgress) return null;

            _view = inflater.Inflate(Resource.Layout.DashboardDealerVisitDetail, container, false);

            // The titles are ordered to match five consecutive report values, starting at
            // SHOWROOM_DESKED.
            string[] reportTypes = { "Desking Details", "Demo Details", "Manager TO Details", "Writeups Details" , "Visit Details" };

            // The index is ReportType's offset from SHOWROOM_DESKED. For example, SHOWROOM_DESKED
            // gives 0, "Desking Details", and the value four after it gives 4, "Visit Details".
            // Any ReportType outside those five throws IndexOutOfRangeException.
            Activity.ActionBar.Title = reportTypes[(int) ReportType - (int) LorleTro.Enums.DASHBOARD_REPORTS.SHOWROOM_DESKED];
            Activity.ActionBar.NavigationMode = ActionBarNavigationMode.Standard;

            var tvCustomerName = _view.FindViewById<TextView>(Resource.Id.textCustomerName);
            tvCustomerName.Text = Visit.CustomerFullName;
            tvCustomerName.Click += delegate
            {
                var fragment = new CustomerDashboardFragment();
                fragment.GlobalCustomerId = Visit.GlobalCustomerId;
                Utils.PushFragment(FragmentManager, fragment, true);
            };

            _view.FindViewById<TextView>(Resource.Id.textVisitDate).Text = Visit.ActivityDate.ToString();
            _view.FindViewById<TextView>(Resource.Id.textAuthor).Text = Visit.SalespersonName;

            var textLeadStatus = _view.FindViewById<TextView>(Resource.Id.textLeadStatus);
            // The status type name and the status name are joined with " - ".
            textLeadStatus.Text = Visit.LeadStatusTypeName + " - " + Visit.LeadStatusName;

            // Each flag is checked independently, and a row whose flag is false keeps the layout's
            // default look and image.
            if (Visit.WalkAround) SetVisit(Resource.Id.textWalkAround, Resource.Id.imageWalkAround, Resource.Drawable.ico_career_walkaround);
            if (Visit.Demo) SetVisit(Resource.Id.textDemo, Resource.Id.imageDemo, Resource.Drawable.ico_productefficiency_demo);
            if (Visit.WriteUp) SetVisit(Resource.Id.textWriteup, Resource.Id.imageWriteup, Resource.Drawable.ico_career_writeup);
            if (Visit.TradeAppraisal) SetVisit(Resource.Id.textTradeAppraisal, Resource.Id.imageTradeAppraisal, Resource.Drawable.ico_career_appraisal);
            if (Visit.ManagerTO) SetVisit(Resource.Id.textManagerTurnover, Resource.Id.imageManagerTurnover, Resource.Drawable.ico_career_manager_turnover);
            if (Visit.AftermarketTurnover) SetVisit(Resource.Id.textAftermarketTurnover, Resource.Id.imageAftermarketTurnover, Resource.Drawable.ico_productefficiency_transferlink);
            if (Visit.FinanceTurnover) SetVisit(Resource.Id.textFinanceTurnover, Resource.Id.imageFinanceTurnover, Resource.Drawable.ico_career_finance_chart);
            if (Visit.Desked) SetVisit(Resource.Id.textDesked, Resource.Id.imageDesked, Resource.Drawable.ico_career_desking);
            if (Visit.ServiceWalk) SetVisit(Resource.Id.textServiceWalk, Resource.Id.imageServiceWalk, Resource.Drawable.ico_service_appointments);

            return _view;
        }

        /// <summary>
        /// Marks one activity row as done: its label becomes white and bold, and its image view
        /// gets the given drawable. The row's views are found by id inside _view.
        /// </summary>
        private void SetVisit(int textViewId, int imageViewId, int imageRes)
        {
            _view.FindViewById<TextView>(textViewId).SetTextColor(Android.Graphics.Color.White);
            _view.FindViewById<TextView>(textViewId).SetTypeface(Android.Graphics.Typeface.DefaultBold, Android.Graphics.TypefaceStyle.Bold);
            _view.FindViewById<ImageView>(imageViewId).SetImageResource(imageRes);
        }
    }
}
