/*
 * Lists vehicle makes, with "All Makes" first, taken from App.VehicleMake or fetched once from the
 * server. Choosing a make stores it in App.VinMake. "All Makes" also resets App.VinModel and
 * closes the selector. Any other make opens ModelSelectorFragment, which reads App.VinMake to pick
 * its models.
 */
using Android.App;
using System.Collections.Generic;
using Android.Widget;
using System;
using LorleTro.Common;
using LorleTro.Models;
using XHUD;

namespace VinMobileA
{
    public class MakeSelectorFragment : BaseKeyValueSelectorFragment<string>
    {
        public MakeSelectorFragment()
        {
            Title = "Makes";
            DisplaySections = true;
        }

        protected override void SelectItem(object sender, ListView.ItemClickEventArgs e)
        {
            base.SelectItem(sender, e);

            // Stored before branching, because ModelSelectorFragment reads App.VinMake when it
            // loads its list.
            App.VinMake = SelectedText;

            if (SelectedText == "All Makes")
            {
                App.VinModel = "All Models";
                Utils.PopFragment(this);
                return;
            }

            // Passes this selector's ParentFragment on to the model selector.
            var modelSelector = new ModelSelectorFragment { ParentFragment = ParentFragment };
            Utils.PushFragment(FragmentManager, modelSelector);
        }

        protected override void LoadItems()
        {
            /* if we've already got a list, don't hit the server again */
            if (App.VehicleMake != null) LoadMakes(); else LoadData();
        }

        async void LoadData()
        {
            /* get the vehicles */
            HUD.Show("Load Makes");
            var makes = await Make.Load();
            HUD.Dismiss();
            if (makes != null)
            {
                // An empty result leaves App.VehicleMake null and nothing bound, so the next
                // LoadItems asks the server again.
                if (makes.Count > 0)
                {
                    App.VehicleMake = makes;
                    LoadMakes();
                }
            }
            else
            {
                Utils.RestFailureCheck();
            }
        }

        void LoadMakes()
        {
            var dictionary = new List<KeyValuePair<string, string>>();
            // "All Makes" is both key and value, and is the sentinel that SelectItem compares
            // SelectedText against.
            dictionary.Insert(0, new KeyValuePair<string, string>("All Makes", "All Makes"));
            foreach (Make m in App.VehicleMake)
                dictionary.Add(new KeyValuePair<string, string>(m.Name, m.Name));

            SkipFirstItemOnBind = true;
            SetDataSource(dictionary);
        }
    }
}
