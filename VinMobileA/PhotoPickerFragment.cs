/*
 * Shows a dialog that offers "Take Photo", only when the device reports a front or back camera,
 * and always "Choose Existing". The choice is raised through ValueChanged.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Linq;

namespace VinMobileA
{
    public class PhotoPickerFragment : DialogFragment
    {
        public enum PhotoPicker
        {
            New, Existing
        }

        class Selection
        {
            public string Label { get; set; }
            public PhotoPicker Value { get; set; }
        }

        public event EventHandler<PhotoPicker> ValueChanged;

        public string Title { get; set; }

        /// <summary>
        /// Yields items in a fixed order, so the labels and values arrays built from two separate
        /// enumerations line up index for index.
        /// </summary>
        IEnumerable<Selection> GetItems()
        {
            var hasFrontCamera = Activity.PackageManager.HasSystemFeature(PackageManager.FeatureCameraFront);
            var hasFeatureCamera = Activity.PackageManager.HasSystemFeature(PackageManager.FeatureCamera);

            if (hasFrontCamera || hasFeatureCamera)
                yield return new Selection { Label = "Take Photo", Value = PhotoPicker.New };

            yield return new Selection { Label = "Choose Existing", Value = PhotoPicker.Existing };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // With no camera only "Choose Existing" is listed, so a tap at index 0 reports
            // PhotoPicker.Existing.
            var items = GetItems().Select(i => i.Label).ToArray();
            var values = GetItems().Select(i => i.Value).ToArray();

            return new AlertDialog.Builder(Activity)
                .SetTitle(Title ?? "Photo Picker")
                .SetItems(items, (s, a) =>
                {
                    // A picker rebuilt by the system (after a rotation) has no subscribers; the pick
                    // then only closes the dialog.
                    if (ValueChanged != null)
                        ValueChanged(this, values[a.Which]);
                })
                .Create();
        }
    }
}
