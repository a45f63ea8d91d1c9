/*
 * Lists the models of the make in App.VinMake, with "All Models" first. Models come from the
 * App.VehicleModel cache, which is fetched from the server once. Constructing this fragment resets
 * App.VinModel to "All Models". Choosing a row stores it and goes back past the make selector.
 */
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using System;
using LorleTro.Common;
using LorleTro.Common.Model;
using XHUD;

namespace VinMobileA
{
    public class ModelSelectorFragment : BaseKeyValueSelectorFragment<string>
    {
        public ModelSelectorFragment()
        {
            Title = "Models";
            DisplaySections = false;
            // Backing out without choosing leaves the model selection at "All Models".
            App.VinModel = "All Models";
        }

        protected override void SelectItem(object sender, ListView.ItemClickEventArgs e)
        {
            base.SelectItem(sender, e);

            App.VinModel = SelectedText;
            Android.App.FragmentManager fm = FragmentManager;
            // Two pops go back past the make selector that pushed this fragment, and
            // ExecutePendingTransactions applies them at once.
            fm.PopBackStack();
            fm.PopBackStack();
            fm.ExecutePendingTransactions();
        }

        protected override void LoadItems()
        {
            /* if we've already got a list, don't hit the server again */
            if (App.VehicleModel != null) LoadModels(); else LoadData();
        }

        async void LoadData()
        {
            /* get the vehicles */
            HUD.Show("Load Models");
            var model = await VehicleModel.Load();
            HUD.Dismiss();
            if (model != null)
            {
                // Unlike the make list, an empty model list is also reported through
                // RestFailureCheck.
                if (model.Count > 0)
                {
                    App.VehicleModel = model;
                    LoadModels();
                }
                else 
                {
                    Utils.RestFailureCheck();
                }
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        void LoadModels()
        {
            var dictionary = new List<KeyValuePair<string, string>>();
            dictionary.Insert(0, new KeyValuePair<string, string>("All Models", "All Models"));
            // The cache holds the models of every make, looked up by make name; for example,
            // App.VinMake "Ford" selects only Ford's models.
            var models = App.VehicleModel[App.VinMake];
            foreach (VehicleModel m in models)
                dictionary.Add(new KeyValuePair<string, string>(m.Name, m.Name));

            SkipFirstItemOnBind = true;
            SetDataSource(dictionary);
        }
    }
}
