/*
 * Edits an existing customer or starts a new one, filling the form from a JSON customer argument,
 * from a server load by id, or from a driver's license scan. OnCreate restores or creates the
 * scanner and reads the argument. OnCreateView wires up the action bar and the fields.
 * OnViewCreated starts loading the state list, and binding that list is what triggers
 * LoadCustomer. Next/Done copies the form into the shared CustomerEdit object. For a new customer
 * (negative id), a name search runs first, and any matches go to a separate screen whose callbacks
 * return here. Scan data goes to a conflict-resolver screen whose callback writes the chosen
 * values back into the form.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using LorleTro.Common;
using LorleTro.Models;
using VinMobileA.Modern;
using Android.Support.V4.App;
using LorleTro.Common.Model;
using VinMobileA.Code;
using LorleTro.Enums;
using LorleTro.Common.Customers;

namespace VinMobileA.Views.Common
{
    public class EditCustomerFragment : Android.App.Fragment, PossibleMatchesFragment.ICallbacks, ConflictResolverFragment.ICallbacks, View.IOnFocusChangeListener
    {
        /// <summary>
        /// Argument keys are set by NewInstance, while the bundle keys below carry the scanner
        /// state and the images across recreation through OnSaveInstanceState.
        /// </summary>
        private const string KeyShowScannerOnStart = "arg:show_scanner_on_start";
        private const string KeyCustomer = "arg:customer";

        private const string KeyHasShownScanner = "bundle:has_shown_scanner";
        private const string KeyFrontImage = "bundle:front_image";
        private const string KeyBackImage = "bundle:back_image";
        private const string KeyFaceImage = "bundle:face_image";
        private const string KeyScanner = "bundle:scanner";

        /// <summary>
        /// A negative value means a new customer: Done is labelled "Next" and a duplicate search
        /// runs first. Exactly -1 also shows the Find Customers button. It is read in OnCreateView,
        /// so it must be set before the view is created.
        /// </summary>
        public int GlobalCustomerID;

        /// <summary>
        /// Optional dashboard that is told whether to reload: false on cancel, true after a
        /// successful update.
        /// </summary>
        public CustomerDashboardFragment CustomerDashboard;

        private Spinner spinState;

        /// <summary>
        /// Display list for the spinner. Index 0 is a placeholder, and index i maps to
        /// Global.States[i - 1].
        /// </summary>
        private string[] states;
        private Button scanLicense;
        private Button findCustomers;
        private EditText txtNameFirst, txtNameLast, txtCompany, txtStreet, txtCity, txtZip, txtCell, txtWork, txtHome, txtEmail, txtAltEmail;
        private View actionBarButtons;
        /// <summary>
        /// Mirrors whether Done is enabled, so EnableSave calls MakeActionBarDoneActive only when
        /// the value actually changes.
        /// </summary>
        private bool currentSaveState;
        private DriversLicenseScanner scanner;
        private bool hasShownScanner;

        /// <summary>
        /// One instance is reused. BuildCustomerFromForm overwrites its fields and returns this
        /// same object, so OnDuplicateIgnored saves whatever the last Next press gathered.
        /// </summary>
        public CustomerSave CustomerEdit = new CustomerSave();
        /// <summary>
        /// Holds the state id picked in the spinner. BuildCustomerFromForm reads the state from
        /// here rather than from the spinner.
        /// </summary>
        private Customer customer = new Customer();

        public bool HideScannerButton { get; set; }

        /// <summary>
        /// Filled by a completed scan and passed on unchanged to AddLeadFragment or
        /// CustomerSave.Update.
        /// </summary>
        public IdentificationCard Card { get; set; }
        public byte[] FrontImage { get; set; }
        public byte[] BackImage { get; set; }
        public byte[] FaceImage { get; set; }

        /// <summary>
        /// The customer is stored as JSON in the arguments so it survives fragment recreation.
        /// OnCreate deserializes it on every creation.
        /// </summary>
        public static EditCustomerFragment NewInstance(Customer customer)
        {
            var result = new EditCustomerFragment()
            {
                Arguments = new Bundle(),
            };
            result.Arguments.PutString(KeyCustomer, Newtonsoft.Json.JsonConvert.SerializeObject(customer));
            return result;
        }

        /// <summary>
        /// No customer key is stored, so the default empty Customer stays in place.
        /// </summary>
        public static EditCustomerFragment NewInstance()
        {
            return new EditCustomerFragment { Arguments = new Bundle() };
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // On recreation the scanner comes back from its parcel, so a scan in progress keeps
            // its state along with any captured images.
            if(savedInstanceState != null)
            {
                hasShownScanner = savedInstanceState.GetBoolean(KeyHasShownScanner);
                FrontImage = savedInstanceState.GetByteArray (KeyFrontImage);
                BackImage = savedInstanceState.GetByteArray (KeyBackImage);
                FaceImage = savedInstanceState.GetByteArray (KeyFaceImage);

                scanner = (DriversLicenseScanner) savedInstanceState.GetParcelable (KeyScanner);
            }
            else
            {
                scanner = new DriversLicenseScanner();
            }

            // Handlers are attached on both paths and detached in OnDestroy.
            scanner.ScanComplete += OnScanComplete;
            scanner.ScanFailure += OnScanFailure;

            if (Arguments.ContainsKey(KeyCustomer))
                customer = Newtonsoft.Json.JsonConvert.DeserializeObject<Customer>(Arguments.GetString(KeyCustomer));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate (Resource.Layout.EditCustomerFragment, container, false);

            var activity = (MainActivity)App.RootActivity;
            activity.ShowHideSearchMenu(false);

            // A new customer starts with Done disabled until EnableSave sees both names and valid
            // emails. An existing customer starts with it enabled.
            actionBarButtons = Utils.SetupActionBarCancelDone(inflater, container, null, GlobalCustomerID < 0 ? "Next" : null);
            if (GlobalCustomerID < 0)
            {
                currentSaveState = false;
                Utils.MakeActionBarDoneActive (actionBarButtons, false);
            }
            else
            {
                currentSaveState = true;
            }

            // Done and Find Customers both run OnClickNext, so for a new customer both lead to the
            // duplicate check.
            actionBarButtons.FindViewById<View> (Resource.Id.btnDone).Click += async (sender, e) => await OnClickNext ();

            actionBarButtons.FindViewById<View>(Resource.Id.btnCancel).Click += (sender, e) =>
            {
                // Cancelling tells the dashboard not to reload, since nothing was saved.
                if (CustomerDashboard != null)
                {
                    CustomerDashboard.NeedToReload = false;
                }

                Utils.HideKeyboard();
                Utils.RemoveCustomActionBarView();
                Utils.PopFragment(this);
            };

            scanLicense = view.FindViewById <Button> (Resource.Id.btnScanLicense);
            findCustomers = view.FindViewById <Button>(Resource.Id.btnFindCustomers);
            txtNameFirst = view.FindViewById <EditText> (Resource.Id.txtNameFirst);
            txtNameLast = view.FindViewById <EditText> (Resource.Id.txtNameLast);
            txtCompany = view.FindViewById <EditText> (Resource.Id.txtCompany);
            txtStreet = view.FindViewById <EditText> (Resource.Id.txtStreet);
            txtCity = view.FindViewById <EditText> (Resource.Id.txtCity);
            txtZip = view.FindViewById <EditText> (Resource.Id.txtZip);
            txtCell = view.FindViewById <EditText> (Resource.Id.txtCell);
            txtWork = view.FindViewById <EditText> (Resource.Id.txtWorkPhone);
            txtHome = view.FindViewById <EditText> (Resource.Id.txtHomePhone);
            txtEmail = view.FindViewById <EditText> (Resource.Id.txtEmail);
            txtAltEmail = view.FindViewById <EditText> (Resource.Id.txtEmailAlt);
            spinState = view.FindViewById <Spinner> (Resource.Id.spinnerState);

            // Position 0 is the placeholder and maps to an empty state. Other positions shift by
            // one, e.g. position 3 maps to Global.States[2].Id.
            spinState.ItemSelected += (sender, e) => customer.State = e.Position == 0 ? string.Empty : Global.States[e.Position - 1].Id;

            Utils.ShowKeyboard(view);

            // Only the name fields re-check on typing. The email fields re-check through
            // OnFocusChange.
            txtNameFirst.AfterTextChanged += (sender, e) => EnableSave();
            txtNameLast.AfterTextChanged += (sender, e) => EnableSave();
            txtEmail.OnFocusChangeListener = this;
            txtAltEmail.OnFocusChangeListener = this;

            // The scan button needs both the global scanner flag and HideScannerButton being
            // false.
            scanLicense.Visibility = Global.DLScannerEnabled && !HideScannerButton ? ViewStates.Visible : ViewStates.Gone;
            scanLicense.Click += OnScanLicenseClick;

            // Only the exact value -1 shows this button. Other negative ids hide it.
            findCustomers.Visibility = GlobalCustomerID == -1 ? ViewStates.Visible : ViewStates.Gone;
            findCustomers.Click += async (sender, e) => await OnClickNext();

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // LoadStates may finish after this method returns, because it awaits a server load
            // when states are not cached. The text fields are filled right away from the argument
            // customer.
            LoadStates();

            if (customer != null)
                ApplyCustomer(customer);
        }

        public override void OnSaveInstanceState(Bundle bundle)
        {
            // The scanner and images are written so that a scan survives rotation. OnCreate reads
            // them back under the same keys.
            base.OnSaveInstanceState (bundle);

            bundle.PutBoolean (KeyHasShownScanner, hasShownScanner);
            bundle.PutByteArray (KeyFrontImage, FrontImage);
            bundle.PutByteArray (KeyBackImage, BackImage);
            bundle.PutByteArray (KeyFaceImage, FaceImage);
            bundle.PutParcelable (KeyScanner, scanner);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Undoes the custom action bar set up in OnCreateView, restoring the home button and
            // title.
            Activity.ActionBar.SetDisplayShowCustomEnabled(false);
            Activity.ActionBar.SetDisplayShowHomeEnabled(true);
            Activity.ActionBar.SetDisplayShowTitleEnabled(true);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Detaching the handlers stops the scanner from raising events into this destroyed
            // fragment.
            if (scanner != null)
            {
                scanner.ScanComplete -= OnScanComplete;
                scanner.ScanFailure -= OnScanFailure;
            }
        }

        /// <summary>
        /// Builds the save object from the form. For a new customer, it searches existing customers
        /// by "First Last". A null result means the request failed. A non-empty list opens
        /// PossibleMatchesFragment with this fragment as its callbacks. An empty list saves
        /// directly. Existing customers skip the search.
        /// </summary>
        private async Task OnClickNext()
        {
            CustomerSave custSave = BuildCustomerFromForm();

            if (GlobalCustomerID < 0)
            {
                XHUD.HUD.Show("Checking for duplicates", -1, XHUD.MaskType.None);

                var possibleMatches = await Customer.Load(string.Format("{0} {1}", txtNameFirst.Text, txtNameLast.Text));
                XHUD.HUD.Dismiss();
                if (possibleMatches != null)
                {
                    if (possibleMatches.Count > 0)
                    {
                        var fragment = PossibleMatchesFragment.NewInstance(this, custSave, possibleMatches);
                        Utils.RemoveCustomActionBarView();
                        Utils.PushFragment(FragmentManager, fragment, true);
                    }
                    else
                    {
                        await DoSave(custSave);
                    }
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
            else
            {
                await DoSave(custSave);
            }
        }

        /// <summary>
        /// For a new customer this always returns null. It pushes AddLeadFragment only when both
        /// names are present and the emails are valid, and otherwise does nothing. For an existing
        /// customer it returns the update result, treating only a non-null value of zero or more as
        /// success.
        /// </summary>
        private async Task<int?> DoSave(CustomerSave custSave)
        {
            if (custSave.GlobalCustomerID < 0)
            {
                if (!string.IsNullOrEmpty(custSave.FirstName)
                    && !string.IsNullOrEmpty(custSave.LastName)
                    && ValidEmail(custSave.Email, custSave.EmailAlt))
                {
                    Utils.HideKeyboard();

                    var frag = new AddLeadFragment
                    {
                        CustomerSave = custSave,
                        AddCustomer = true, 
                        Card = Card,
                        FrontImage = FrontImage,
                        BackImage = BackImage,
                        FaceImage = FaceImage
                    };
                    Utils.PushFragment(FragmentManager, frag, true);
                }
            }
            else
            {
                // Invalid email returns without a message here. OnFocusChange is where the
                // invalid-address message is shown.
                if (!ValidEmail(custSave.Email, custSave.EmailAlt))
                    return null;

                XHUD.HUD.Show("Saving Customer", -1, XHUD.MaskType.None);

                int? result = await CustomerSave.Update(custSave, Card, BackImage, FrontImage, FaceImage);

                XHUD.HUD.Dismiss();
                // On success the dashboard is flagged to reload, a message is shown and this
                // fragment is popped.
                if (result != null && result >= 0)
                {
                    if (CustomerDashboard != null)
                    {
                        CustomerDashboard.NeedToReload = true;
                    }

                    Utils.DisplayGlobalMessage("Customer saved");
                    Utils.HideKeyboard();
                    Utils.RemoveCustomActionBarView();
                    Utils.PopFragment(this);
                    return result;
                }
                else
                {
                    Utils.DisplayGlobalErrorMessage();
                }
            }

            return null;
        }

        /// <summary>
        /// The chosen existing customer is promoted and saved through DoSave, using that customer's
        /// own data rather than the form. The dashboard is opened only when the save succeeded and
        /// the customer has a real id.
        /// </summary>
        public async void OnDuplicateResolved(Customer customer)
        {
            await CustomerHelper.PromptAndPromote(customer);

            CustomerSave custSave = new CustomerSave();
            customer.ApplyTo(custSave);

            int? saved = await DoSave (custSave);

            if (saved != null && customer.GlobalCustomerID != -1)
            {
                var customerFrag = new CustomerDashboardFragment() { GlobalCustomerId = customer.GlobalCustomerID };
                Utils.PushFragment (FragmentManager, customerFrag, false);
            }
        }

        /// <summary>
        /// Saves CustomerEdit as last built by OnClickNext. The returned task is not awaited, so
        /// its result is dropped.
        /// </summary>
        public void OnDuplicateIgnored()
        {
            DoSave(CustomerEdit);
        }

        /// <summary>
        /// Copies back only the address, city, names and postal code. The state is applied only
        /// when non-blank, updating both the field that BuildCustomerFromForm reads and the
        /// spinner.
        /// </summary>
        public void OnConflictsResolved(CustomerSave customer)
        {
            txtStreet.Text = customer.Address;
            txtCity.Text = customer.City;
            txtNameFirst.Text = customer.FirstName;
            txtNameLast.Text = customer.LastName;
            txtZip.Text = customer.PostalCode;

            if (!string.IsNullOrWhiteSpace(customer.State))
            {
                this.customer.State = customer.State;
                SetSelectedState(customer.State);
            }
        }

        /// <summary>
        /// States are fetched from the server once and cached in Global.States for later fragments.
        /// If the load fails, the spinner is never bound and LoadCustomer never runs.
        /// </summary>
        private async void LoadStates()
        {
            if (!Global.HasStates)
            {
                XHUD.HUD.Show("Loading States", -1, XHUD.MaskType.None);

                var lookups = await LorleTro.Models.Lookup.Load(LOOKUP_TYPE.STATE);

                XHUD.HUD.Dismiss();
                if (lookups != null)
                {
                    Global.States = lookups;
                    BindStates();
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
            else
            {
                BindStates();
            }
        }

        /// <summary>
        /// The display array is built once per fragment instance, with one more entry than the
        /// state list, e.g. 50 states give 51 entries. The adapter is set only while the fragment
        /// is attached and has a view. Binding then calls LoadCustomer, so a loaded customer's
        /// state can be selected from a populated spinner.
        /// </summary>
        private void BindStates()
        {
            if (states == null)
            {
                states = new string[Global.States.Count + 1];
                states [0] = "Select State";
                for (int i = 1; i <= Global.States.Count; i++)
                {
                    states [i] = Global.States [i - 1].Name;
                }
            }

            if (Activity != null && View != null)
            {
                ArrayAdapter<string> adapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleSpinnerItem, states);
                adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinState.Adapter = adapter;
                spinState.SetSelection(0);
                LoadCustomer();
            }
        }

        /// <summary>
        /// Linear search by state id, with selection offset by one for the placeholder. An unknown
        /// id leaves the current selection unchanged.
        /// </summary>
        private void SetSelectedState(string state)
        {
            for (int i = 0; i < Global.States.Count; i++)
            {
                if (state == Global.States [i].Id)
                {
                    spinState.SetSelection(i + 1);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs only for an existing id. It replaces the argument customer with the server copy and
        /// refills the form. A failed load leaves the form as it was.
        /// </summary>
        private async void LoadCustomer()
        {
            if (GlobalCustomerID >= 0)
            {
                XHUD.HUD.Show("Loading Customer", -1, XHUD.MaskType.None);

                var customer = await LorleTro.Models.Customer.Load (GlobalCustomerID);

                XHUD.HUD.Dismiss();
                if (customer != null)
                {
                    this.customer = customer;
                    ApplyCustomer (customer);
                    Utils.ShowKeyboard (txtNameFirst);
                }
                else
                {
                    Utils.RestFailureCheck();
                }
            }
        }

        /// <summary>
        /// Fills every text field. An empty state leaves the spinner selection unchanged.
        /// </summary>
        private void ApplyCustomer(Customer customer)
        {
            txtNameFirst.Text = customer.FirstName;
            txtNameLast.Text = customer.LastName;
            txtCompany.Text = customer.CompanyName;
            txtCell.Text = customer.CellPhone;
            txtWork.Text = customer.DayPhone;
            txtHome.Text = customer.EvePhone;
            txtEmail.Text = customer.Email;
            txtAltEmail.Text = customer.EmailAlt;
            txtStreet.Text = customer.Address;
            txtCity.Text = customer.City;

            if(!string.IsNullOrEmpty(customer.State))
            {
                SetSelectedState(customer.State);
            }

            txtZip.Text = customer.PostalCode;
        }

        /// <summary>
        /// Empty addresses pass. A non-empty address that fails ValidateEmail, in either field,
        /// fails the whole check.
        /// </summary>
        private bool ValidEmail(string email, string altEmail)
        {
            if(!string.IsNullOrEmpty(email) && !email.ValidateEmail())
            {
                return false;
            }
            if (!string.IsNullOrEmpty(altEmail) && !altEmail.ValidateEmail())
            {
                return false;
            }
            return true;
        }

        private bool ValidEmail()
        {
            return ValidEmail(txtEmail.Text, txtAltEmail.Text);
        }

        /// <summary>
        /// Copies every form field into CustomerEdit. The state comes from customer.State, which
        /// the spinner handler and OnConflictsResolved keep in step.
        /// </summary>
        private CustomerSave BuildCustomerFromForm()
        {
            CustomerEdit.GlobalCustomerID = GlobalCustomerID;
            CustomerEdit.Address = txtStreet.Text;
            CustomerEdit.CellPhone = txtCell.Text;
            CustomerEdit.City = txtCity.Text;
            CustomerEdit.CompanyName = txtCompany.Text;
            CustomerEdit.DayPhone = txtWork.Text;
            CustomerEdit.Email = txtEmail.Text;
            CustomerEdit.EmailAlt = txtAltEmail.Text;
            CustomerEdit.EvePhone = txtHome.Text;
            CustomerEdit.FirstName = txtNameFirst.Text;
            CustomerEdit.LastName = txtNameLast.Text;
            CustomerEdit.PostalCode = txtZip.Text;
            CustomerEdit.State = customer.State;
            return CustomerEdit;
        }

        /// <summary>
        /// Done is enabled only when both names are non-empty and any entered emails are valid.
        /// </summary>
        private void EnableSave()
        {
            bool save = !(string.IsNullOrEmpty(txtNameFirst.Text) || string.IsNullOrEmpty(txtNameLast.Text)) && ValidEmail();
            if (currentSaveState != save)
            {
                currentSaveState = save;
                Utils.MakeActionBarDoneActive (actionBarButtons, save);
            }
        }

        /// <summary>
        /// The message appears only when an email field loses focus with non-empty, invalid text.
        /// EnableSave runs on every focus change, including gaining focus.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            string field = string.Empty;

            if (v == txtEmail && !hasFocus)
            {
                field = txtEmail.Text;
            } 
            else if(v == txtAltEmail && !hasFocus)
            {
                field = txtAltEmail.Text;
            }

            if (!string.IsNullOrEmpty(field))
            {
               if (!field.ValidateEmail())
               {
                   Utils.DisplayGlobalMessage("Invalid Email Address: " + field + " is  invalid.");
               }
            }

            EnableSave ();
        }

        private void ShowScanner() 
        {
            hasShownScanner = true;
            // Show needs the activity cast to FragmentActivity.
            scanner.Show((FragmentActivity) Activity);
        }

        private void OnScanLicenseClick(object sender, EventArgs e) 
        {
            ShowScanner ();
        }

        /// <summary>
        /// The images and card are kept even when no data was read. The resolver opens only with
        /// parsed data, comparing the capitalized scan values against the current form. Building
        /// that form snapshot also overwrites CustomerEdit.
        /// </summary>
        public void OnScanComplete(object sender, ScanCompleteEventArgs args)
        {
            FrontImage = args.FrontImage;
            BackImage = args.BackImage;
            Card = args.License;

            if (args.Data != null)
            {
                CustomerSave existingData = BuildCustomerFromForm ();

                var frag = ConflictResolverFragment.NewInstance(
                    this,
                    new CustomerSave
                        {
                            Address = CustomerUtil.CapitalizeSimple (args.Data.Address),
                            City = CustomerUtil.CapitalizeSimple (args.Data.City),
                            FirstName = CustomerUtil.CapitalizeName (args.Data.NameFirst),
                            LastName = CustomerUtil.CapitalizeName (args.Data.NameLast),
                            State = args.Data.State,
                            PostalCode = args.Data.Zip
                        },
                    existingData);
                Utils.PushFragment(FragmentManager, frag, true);
            }
        }

        private void OnScanFailure(object sender, ScanFailureEventArgs args)
        {
            // The toast is skipped when the fragment is no longer attached to an activity.
            if (Activity != null) Toast.MakeText (Activity, args.Message, ToastLength.Long).Show ();
        }
    }
}
