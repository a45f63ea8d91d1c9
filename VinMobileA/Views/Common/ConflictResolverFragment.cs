/*
 * Walks the user through the fields on which an incoming customer record (src) and an existing one
 * (dest) disagree, one field per pager page, and returns dest merged with the choices. NewInstance
 * stores both records as JSON in the arguments and records the fragment to notify. OnCreate
 * rebuilds them, computes the conflicting fields with GetConflicts, and keeps a resolutions array
 * whose slot i holds the choice for conflicts[i]. The pager, the options menu and IsResolved all
 * read that shared state. ResolveCustomer fills blank dest fields from src, then writes each
 * resolution, before the result goes to OnConflictsResolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

using Newtonsoft.Json;

using LorleTro.Common;
using LorleTro.Models;

using VinMobileA;
using VinMobileA.Code.Adapters;

namespace VinMobileA.Views.Common {
    public class ConflictResolverFragment : Fragment {
        private const string KeyCurrentIndex = "currentIndex";
        private const string KeyResolutions = "resolutions";
        private const string KeySrc = "src";
        private const string KeyDest = "dest";

        private CustomerSave src;
        private CustomerSave dest;
        /// <summary>
        /// Index of the pager page last shown; it is saved with the resolutions so recreation
        /// reopens the same field.
        /// </summary>
        private int currentIndex;

        private CustomerFieldInfo[] conflicts;
        /// <summary>
        /// Parallel to conflicts: slot i is the chosen value for conflicts[i], and a null or blank
        /// slot means no choice yet.
        /// </summary>
        private string[] resolutions;

        private ViewPager pager;
        private ConflictAdapter adapter;

        public ConflictResolverFragment() {}

        /// <summary>
        /// The target fragment set in NewInstance; the cast throws if that fragment does not
        /// implement ICallbacks.
        /// </summary>
        private ICallbacks Callbacks {
            get {
                return (ICallbacks)TargetFragment;
            }
        }

        public static ConflictResolverFragment NewInstance(ICallbacks fragment, ICustomer src, ICustomer dest) {
            var instance = new ConflictResolverFragment();
            instance.Arguments = new Bundle();
            instance.Arguments.PutString(KeySrc, JsonConvert.SerializeObject(src));
            instance.Arguments.PutString(KeyDest, JsonConvert.SerializeObject(dest));
            // The target fragment is how the result travels back; request code 0 is not read here.
            instance.SetTargetFragment((Fragment)fragment, 0);

            return instance;
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetHasOptionsMenu(true);

            src = JsonConvert.DeserializeObject<CustomerSave>(Arguments.GetString(KeySrc));
            dest = JsonConvert.DeserializeObject<CustomerSave>(Arguments.GetString(KeyDest));

            conflicts = GetConflicts(src, dest).ToArray();

            // With nothing to choose, the merge happens immediately: blank dest fields are filled
            // from src and the callback fires without showing any page.
            if(conflicts.Length == 0) {
                Utils.PopFragment(this);
                Callbacks.OnConflictsResolved(ResolveCustomer());
            }

            // Restored resolutions line up with conflicts because the conflicts are recomputed
            // from the same stored arguments in the same order.
            if(savedInstanceState != null) {
                currentIndex = savedInstanceState.GetInt(KeyCurrentIndex);
                resolutions = savedInstanceState.GetStringArray(KeyResolutions);
            }
            else {
                currentIndex = 0;
                resolutions = new string[conflicts.Length];
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            Utils.SetupDefaultActionBar(Activity.ActionBar, "Reconcile", ActionBarNavigationMode.Standard);

            var view = inflater.Inflate(Resource.Layout.CustomerResolver, container, false);
            var fieldName = view.FindViewById<TextView>(Resource.Id.Name);
            var pageIndex = view.FindViewById<TextView>(Resource.Id.Page);
            pager = view.FindViewById<ViewPager>(Resource.Id.Pager);
            adapter = new ConflictAdapter(src, dest, resolutions, conflicts);

            // A selection may ask to advance; the page is clamped to the last conflict, and the
            // menu is rebuilt so Done can become enabled.
            adapter.ResolutionSelected += (field, value, advance) => {
                if(advance) {
                    pager.CurrentItem = Math.Min(conflicts.Length - 1, pager.CurrentItem + 1);
                }
                Activity.InvalidateOptionsMenu();
            };

            // The pager gets an adapter only when there is at least one conflict, so the field and
            // page labels are set only then.
            if(conflicts.Length > 0) {
                Action callback = () => {
                    var i = pager.CurrentItem;
                    currentIndex = i;
                    fieldName.Text = conflicts[i].Name;
                    // Pages are labelled from one, so with 3 conflicts the second page reads "2 of
                    // 3".
                    pageIndex.Text = string.Format("{0} of {1}", i + 1, adapter.Count);
                    Activity.InvalidateOptionsMenu();
                };

                pager.Adapter = adapter;
                pager.CurrentItem = currentIndex;
                pager.PageSelected += (sender, e) => {
                    callback();
                };

                // Run once by hand so the labels match the restored page before any page change
                // event arrives.
                callback();
            }

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.conflict_resolver, menu);
        }

        public override void OnPrepareOptionsMenu(IMenu menu) {
            base.OnPrepareOptionsMenu(menu);

            // With 3 conflicts the last page is index 2; there Done replaces Next and stays
            // disabled until IsResolved holds, while earlier pages show only Next.
            var isLastPage = pager.CurrentItem == adapter.Count - 1;
            menu.FindItem(Resource.Id.ResolveDone).SetEnabled(IsResolved); 
            menu.FindItem(Resource.Id.ResolveDone).SetVisible(isLastPage); 
            menu.FindItem(Resource.Id.ResolveNext).SetVisible(!isLastPage);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            if(item.ItemId == Resource.Id.ResolveDone) {
                Utils.PopFragment(this);
                Callbacks.OnConflictsResolved(ResolveCustomer());
                return true;
            }

            if(item.ItemId == Resource.Id.ResolveNext) {
                // Next is hidden on the last page, so this step stays within the adapter's pages.
                pager.CurrentItem = pager.CurrentItem + 1;
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);

            // currentIndex follows the pager's position, so recreation returns to the same page.
            outState.PutInt(KeyCurrentIndex, currentIndex);
            outState.PutStringArray(KeyResolutions, resolutions);
        }

        /// <summary>
        /// Blank or whitespace text becomes null, so a missing value never counts as differing;
        /// otherwise case and outer spaces are ignored, so "Smith " and "smith" match.
        /// </summary>
        private static string Normalize(string str) {
            if(string.IsNullOrWhiteSpace(str)) {
                return null;
            }
            else {
                return str.ToLower().Trim();
            }
        }

        private CustomerSave ResolveCustomer() {
            // Apply non-conflicting changes in the incoming lead without prompting.
            foreach(var field in GetAllFields()) {
                var destValue = field.GetValue(dest);
                var srcValue = field.GetValue(src);

                if(string.IsNullOrWhiteSpace(destValue)) {
                    field.SetValue(dest, srcValue);
                    continue;
                }
            }

            // Resolve conflicting fields based on the user's selection.
            for(var i = 0; i < conflicts.Length; i++) {
                var field = conflicts[i];
                var value = resolutions[i];
                field.SetValue(dest, value);
            }

            // dest is changed in place and returned as the merged record.
            return dest;
        }

        private static bool IsConflict(CustomerFieldInfo field, CustomerSave src, CustomerSave dest) {
            var srcValue = Normalize(field.GetValue(src));
            var destValue = Normalize(field.GetValue(dest));

            // Only two non-blank values can conflict; for example "" against "Smith" is not a
            // conflict, and ResolveCustomer later copies "Smith" into the empty side.
            if(srcValue != null && destValue != null) {
                return srcValue != destValue;
            }

            return false;
        }

        private static IEnumerable<CustomerFieldInfo> GetConflicts(CustomerSave src, CustomerSave dest) {
            var fields = GetAllFields().ToArray();
            // Phones and e-mails are treated as groups: one differing phone puts every phone field
            // on the list, even ones that match, so the user reviews them together.
            var hasPhoneConflict = fields.Any(f => f.IsPhoneField && IsConflict(f, src, dest));
            var hasEmailConflict = fields.Any(f => f.IsEmailField && IsConflict(f, src, dest));

            // Fields come back in GetAllFields order, which fixes the page order and the meaning
            // of each resolutions slot.
            foreach(var field in GetAllFields()) {
                if(IsConflict(field, src, dest) || (hasPhoneConflict && field.IsPhoneField) || (hasEmailConflict && field.IsEmailField)) {
                    yield return field;
                }
            }
        }

        /// <summary>
        /// New field descriptors are built on every call, pairing each CustomerField with its
        /// label, getter and setter; this sequence defines which fields are compared and merged,
        /// and in what order.
        /// </summary>
        private static IEnumerable<CustomerFieldInfo> GetAllFields() {
            yield return new CustomerFieldInfo(CustomerField.FirstName, "First Name", c => c.FirstName, (c, x) => c.FirstName = x);
            yield return new CustomerFieldInfo(CustomerField.LastName, "Last Name", c => c.LastName, (c, x) => c.LastName = x);
            yield return new CustomerFieldInfo(CustomerField.Address, "Address", c => c.Address, (c, x) => c.Address = x);
            yield return new CustomerFieldInfo(CustomerField.City, "City", c => c.City, (c, x) => c.City = x);
            yield return new CustomerFieldInfo(CustomerField.State, "State", c => c.State, (c, x) => c.State = x);
            yield return new CustomerFieldInfo(CustomerField.PostalCode, "Postal Code", c => c.PostalCode, (c, x) => c.PostalCode = x);
            yield return new CustomerFieldInfo(CustomerField.CompanyName, "Company Name", c => c.CompanyName, (c, x) => c.CompanyName = x);
            yield return new CustomerFieldInfo(CustomerField.EvePhone, "Home Phone", c => c.EvePhone, (c, x) => c.EvePhone = x);
            yield return new CustomerFieldInfo(CustomerField.DayPhone, "Work Phone", c => c.DayPhone, (c, x) => c.DayPhone = x);
            yield return new CustomerFieldInfo(CustomerField.CellPhone, "Cell Phone", c => c.CellPhone, (c, x) => c.CellPhone = x);
            yield return new CustomerFieldInfo(CustomerField.Email, "E-Mail", c => c.Email, (c, x) => c.Email = x);
            yield return new CustomerFieldInfo(CustomerField.EmailAlt, "Alternative E-Mail", c => c.EmailAlt, (c, x) => c.EmailAlt = x);
        }

        private bool IsResolved {
            get {
                for(var i = 0; i < resolutions.Length; i++) {
                    var resolution = resolutions[i];
                    var conflict = conflicts[i];
					// Every conflict outside the phone and e-mail groups needs a non-blank choice;
					// phone and e-mail slots may stay empty.
					if(string.IsNullOrWhiteSpace(resolution) && !conflict.IsEmailField && !conflict.IsPhoneField)
					{
						return false;
					}
				}

                return true;
            }
        }

        /// <summary>
        /// Implemented by the target fragment passed to NewInstance to receive the merged record.
        /// </summary>
        public interface ICallbacks {
            void OnConflictsResolved(CustomerSave customer);
        }
    }
}
