/*
 * Drives a ViewPager where the user settles conflicts between two customer records: src is shown
 * as option A and dest as option B, with one page per field group. A run of consecutive email
 * fields shares one page, as does a run of consecutive phone fields; every other field gets its
 * own page with two radio buttons. Choices go into the caller's resolutions array at each field's
 * position in fields and are announced through ResolutionSelected. On phone and email pages, each
 * value can be given a slot or none, and a slot picked on one row is freed from every other row on
 * both sides.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Content;
using LorleTro.Common;
using LorleTro.Models;
using Android.Text;

namespace VinMobileA.Views.Common
{
    public class ConflictAdapter : PagerAdapter
    {
        /// <summary>
        /// Column indices into the phone button matrices, with column 3 meaning none. FormatPhone
        /// also uses them to map a row's position to the letters H, C and W.
        /// </summary>
        const int HomeRowIdx = 0;
        const int CellRowIdx = 1;
        const int WorkRowIdx = 2;

        CustomerSave src;
        CustomerSave dest;
        /// <summary>
        /// Shared with the caller and written in place. It needs at least as many entries as
        /// fields, because entries are indexed by field position.
        /// </summary>
        string[] resolutions;
        CustomerFieldInfo[] fields;
        /// <summary>
        /// Set while the slot handler adjusts buttons, so the CheckedChange events raised by its
        /// own writes return at once instead of re-entering.
        /// </summary>
        bool isUpdating = false;

        /// <summary>
        /// Raised on every write, including the nulls written while a phone or email page rebuilds
        /// its choices. The bool is true only for fields that are neither phone nor email.
        /// </summary>
        public event Action<CustomerFieldInfo, string, bool> ResolutionSelected;

        public ConflictAdapter(CustomerSave src, CustomerSave dest, string[] resolutions, CustomerFieldInfo[] fields)
        {
            this.src = src;
            this.dest = dest;
            this.resolutions = resolutions;
            this.fields = fields;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var items = GetField(position);
            // The page kind follows the group: all-email and all-phone groups get the slot
            // layouts, and every other group holds a single field.
            if (items.All(f => f.IsEmailField))
                return InstantiateEmailItem(container, position);
            else if (items.All(f => f.IsPhoneField))
                return InstantiatePhoneItem(container, position);
            else
                return InstantiateSingleItem(container, position);
        }

        Java.Lang.Object InstantiateSingleItem(ViewGroup container, int position)
        {
            var inflater = LayoutInflater.FromContext(container.Context);
            var v = inflater.Inflate(Resource.Layout.conflictItem, container, false);
            // The page must be added here, because IsViewFromObject matches the returned object
            // against the pager's child views.
            container.AddView(v);

            var field = GetField(position).FirstOrDefault();

            var srcValue = field.GetValue(src);
            var destValue = field.GetValue(dest);

            var res = GetResolution(field);

            var buttonA = v.FindViewById<RadioButton>(Resource.Id.optionA);
            buttonA.Text = srcValue;
            // Restores an earlier choice by comparing text. With no stored resolution, neither
            // button starts checked.
            buttonA.Checked = res != null && srcValue == res;

            var buttonB = v.FindViewById<RadioButton>(Resource.Id.optionB);
            buttonB.Text = destValue;
            buttonB.Checked = res != null && destValue == res;

            var rg = v.FindViewById<RadioGroup>(Resource.Id.existingRadioGroup);
            // Attached after the buttons are pre-checked, so the restore does not write the
            // resolution again. Any later change stores the value shown on the checked option.
            rg.CheckedChange += (object sender, RadioGroup.CheckedChangeEventArgs e) =>
            {
                var value = (e.CheckedId == Resource.Id.optionA) ? srcValue : destValue;
                SetResolution(field, value);
            };

            return v;
        }

        Java.Lang.Object InstantiatePhoneItem(ViewGroup container, int position)
        {
            var inflater = LayoutInflater.FromContext(container.Context);
            var phone = inflater.Inflate(Resource.Layout.conflictPhone, container, false);
            container.AddView(phone);

            var newOptions = phone.FindViewById<ViewGroup>(Resource.Id.optionA);
            var existingOptions = phone.FindViewById<ViewGroup>(Resource.Id.optionB);

            var items = GetField(position);

            // Rows are the group's phone fields and columns are the slots home, cell, work and
            // none, with one matrix for the new side and one for the existing side.
            var newButtons = new RadioButton[items.Length, 4];
            var existingButtons = new RadioButton[items.Length, 4];

            // Maps each slot column to the field that receives the chosen number: column 0 to
            // EvePhone, 1 to CellPhone, 2 to DayPhone. An entry is null when the group lacks that
            // field, and SetResolution then ignores it.
            var slotFields = new CustomerFieldInfo[] {
                items.FirstOrDefault(f => f.Field == CustomerField.EvePhone),
                items.FirstOrDefault(f => f.Field == CustomerField.CellPhone),
                items.FirstOrDefault(f => f.Field == CustomerField.DayPhone)
            };
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                var srcPhone = item.GetValue(src);
                var destPhone = item.GetValue(dest);

                var row = inflater.Inflate(Resource.Layout.conflictPhoneItem, newOptions, false);
                newOptions.AddView(row);

                var rg = row.FindViewById<RadioGroup>(Resource.Id.radioGroup);
                // The letter comes from the row's position in the group, not from the field's
                // type, so a fourth row shows a question mark.
                row.FindViewById<TextView>(Resource.Id.optionNumber).TextFormatted = FormatPhone(i, srcPhone);
                newButtons[i, HomeRowIdx] = row.FindViewById<RadioButton>(Resource.Id.optionHome);
                newButtons[i, CellRowIdx] = row.FindViewById<RadioButton>(Resource.Id.optionCell);
                newButtons[i, WorkRowIdx] = row.FindViewById<RadioButton>(Resource.Id.optionWork);
                newButtons[i, 3] = row.FindViewById<RadioButton>(Resource.Id.optionNone);
                // Each row starts on none; SetupMultiResolver then checks any slot already stored
                // for this value.
                newButtons[i, 3].Checked = true;

                var existingRow = inflater.Inflate(Resource.Layout.conflictPhoneItem, existingOptions, false);
                existingOptions.AddView(existingRow);

                var existingRg = existingRow.FindViewById<RadioGroup>(Resource.Id.radioGroup);
                existingRow.FindViewById<TextView>(Resource.Id.optionNumber).TextFormatted = FormatPhone(i, destPhone);
                existingButtons[i, HomeRowIdx] = existingRow.FindViewById<RadioButton>(Resource.Id.optionHome);
                existingButtons[i, CellRowIdx] = existingRow.FindViewById<RadioButton>(Resource.Id.optionCell);
                existingButtons[i, WorkRowIdx] = existingRow.FindViewById<RadioButton>(Resource.Id.optionWork);
                existingButtons[i, 3] = existingRow.FindViewById<RadioButton>(Resource.Id.optionNone);
                existingButtons[i, 3].Checked = true;

                // The handlers created here read the whole matrices only when clicked, and by then
                // the matrices hold every row of the page.
                SetupMultiResolver(rg, existingRg, items, slotFields, i, newButtons, existingButtons);
            }

            return phone;
        }

        Java.Lang.Object InstantiateEmailItem(ViewGroup container, int position)
        {
            var inflater = LayoutInflater.FromContext(container.Context);
            // Reuses the phone page frame with email rows. The columns are primary, alternate and
            // none, and slot 0 resolves to Email, slot 1 to EmailAlt.
            var emails = inflater.Inflate(Resource.Layout.conflictPhone, container, false);
            container.AddView(emails);

            var newOptions = emails.FindViewById<ViewGroup>(Resource.Id.optionA);
            var existingOptions = emails.FindViewById<ViewGroup>(Resource.Id.optionB);

            var items = GetField(position);

            var newButtons = new RadioButton[items.Length, 3];
            var existingButtons = new RadioButton[items.Length, 3];

            var slotFields = new CustomerFieldInfo[] {
                items.FirstOrDefault(f => f.Field == CustomerField.Email),
                items.FirstOrDefault(f => f.Field == CustomerField.EmailAlt)
            };

            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                var srcEmail = item.GetValue(src);
                var destEmail = item.GetValue(dest);

                var row = inflater.Inflate(Resource.Layout.conflictEmailItem, newOptions, false);
                newOptions.AddView(row);

                var rg = row.FindViewById<RadioGroup>(Resource.Id.radioGroup);
                row.FindViewById<TextView>(Resource.Id.optionNumber).Text = srcEmail;
                newButtons[i, 0] = row.FindViewById<RadioButton>(Resource.Id.optionPrimary);
                newButtons[i, 1] = row.FindViewById<RadioButton>(Resource.Id.optionAlternate);
                newButtons[i, 2] = row.FindViewById<RadioButton>(Resource.Id.optionNone);
                newButtons[i, 2].Checked = true;

                var existingRow = inflater.Inflate(Resource.Layout.conflictEmailItem, existingOptions, false);
                existingOptions.AddView(existingRow);

                var existingRg = existingRow.FindViewById<RadioGroup>(Resource.Id.radioGroup);
                existingRow.FindViewById<TextView>(Resource.Id.optionNumber).Text = destEmail;
                existingButtons[i, 0] = existingRow.FindViewById<RadioButton>(Resource.Id.optionPrimary);
                existingButtons[i, 1] = existingRow.FindViewById<RadioButton>(Resource.Id.optionAlternate);
                existingButtons[i, 2] = existingRow.FindViewById<RadioButton>(Resource.Id.optionNone);
                existingButtons[i, 2].Checked = true;

                SetupMultiResolver(rg, existingRg, items, slotFields, i, newButtons, existingButtons);
            }

            return emails;
        }

        void SetupMultiResolver(RadioGroup newRadioGroup, RadioGroup existingRadioGroup, CustomerFieldInfo[] items, CustomerFieldInfo[] rowItems, int row, RadioButton[,] newButtons, RadioButton[,] existingButtons)
        {
            var item = items[row];
            var srcValue = item.GetValue(src);
            var destValue = item.GetValue(dest);

            var res = GetResolution(item);

            // The last column is none on both kinds of page: 3 on phone pages, 2 on email pages.
            var naRowIdx = newButtons.GetLength(1) - 1;
            Action<RadioGroup, RadioGroup.CheckedChangeEventArgs, string> resolver = (sender, e, value) =>
            {
                if (!isUpdating)
                {
                    isUpdating = true;

                    // cross-fill radiobuttons (if I check home and work already has a phone of type home, I need to move it to other)
                    var checkedButton = sender.FindViewById<RadioButton>(e.CheckedId);
                    // Slots are released only when the reported button is now checked.
                    if (checkedButton.Checked)
                    {
                        int checkedRow = -1;
                        // Finds the column of the checked button by searching this row on both
                        // sides.
                        for (int i = 0; i < newButtons.GetLength(1); i++)
                        {
                            var a = newButtons[row, i];
                            var b = existingButtons[row, i];
                            if ((a == checkedButton) || (b == checkedButton))
                            {
                                checkedRow = i;
                                break;
                            }
                        }

                        // Choosing none frees nothing. Otherwise, any other button holding the
                        // same slot, on either side and in any row, moves to none. For example,
                        // checking Home on existing row 1 while new row 0 holds Home puts new row
                        // 0 on none.
                        if (checkedRow != naRowIdx)
                        {
                            for (int i = 0; i < newButtons.GetLength(0); i++)
                            {
                                var a = newButtons[i, checkedRow];
                                var b = existingButtons[i, checkedRow];
                                // if the button on our record is equal to the checked, it means we just set this to mobile 
                                // (for example) but we already had a mobile phone.  In that case we need to change it to an empty phone
                                // because the user can only select one.
                                if (a.Checked && a != checkedButton)
                                {
                                    // These writes raise CheckedChange on other groups, and
                                    // isUpdating turns those events into no-ops.
                                    newButtons[i, naRowIdx].Checked = true;
                                }

                                // do the same thing with the existing
                                if (b.Checked && b != checkedButton)
                                    existingButtons[i, naRowIdx].Checked = true;
                            }
                        }
                    }

                    // wipe out existing resolutions
                    foreach (var i in items)
                    {
                        // Clearing every field of the group first leaves an unpicked slot null.
                        // Listeners see these nulls before the new values.
                        SetResolution(i, null);
                    }

                    // get the values for checked radio boxes
                    for (int i = 0; i < newButtons.GetLength(0); i++)
                    {
                        // Rebuilds from the buttons, not from the clicked value. Each checked slot
                        // column j, skipping none, stores that row's value under rowItems[j]; for
                        // example, new row 1 on Cell stores its src value as the CellPhone
                        // resolution.
                        var srcItemValue = items[i].GetValue(src);
                        var destItemValue = items[i].GetValue(dest);
                        for (int j = 0; j < newButtons.GetLength(1) - 1; j++)
                        {
                            if (newButtons[i, j].Checked)
                                SetResolution(rowItems[j], srcItemValue);
                            if (existingButtons[i, j].Checked)
                                SetResolution(rowItems[j], destItemValue);
                        }
                    }

                    isUpdating = false;
                }
            };

            // Restores saved choices when the page is re-created; an empty value matches none. Runs
            // before the handlers are attached so these Checked changes do not rewrite resolutions.
            for (int i = 0; i < newButtons.GetLength(1) - 1; i++)
            {
                var button = newButtons[row, i];
                // When the group lacks the slot's field, the lookup returns -1 and GetResolution
                // gives null, so nothing is checked.
                if (srcValue != null && GetResolution(rowItems[i]) == srcValue)
                    button.Checked = true;
                var eButton = existingButtons[row, i];
                if (destValue != null && GetResolution(rowItems[i]) == destValue)
                    eButton.Checked = true;
            }

            newRadioGroup.CheckedChange += delegate(object sender, RadioGroup.CheckedChangeEventArgs e)
            {
                resolver((RadioGroup)sender, e, srcValue);
            };
            existingRadioGroup.CheckedChange += delegate(object sender, RadioGroup.CheckedChangeEventArgs e)
            {
                resolver((RadioGroup)sender, e, destValue);
            };
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            // Undoes the AddView made when the page was created.
            container.RemoveView((View)obj);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object obj)
        {
            return view == obj;
        }

        public override int Count
        {
            get
            {
                // Groups are recomputed on every call; nothing is cached.
                if (fields != null)
                    return GroupFields().Count();
                return 0;
            }
        }

        CustomerFieldInfo[] GetField(int idx)
        {
            // Builds every group to pick one, so an index at or beyond Count throws.
            return GroupFields().ToArray()[idx];
        }

        IEnumerable<CustomerFieldInfo[]> GroupFields()
        {
            // Groups runs of adjacent fields of the same kind. For example, Name, Email, EmailAlt,
            // CellPhone, DayPhone, Address gives [Name], [Email, EmailAlt], [CellPhone, DayPhone],
            // [Address], so Count is 4. Email fields that are not adjacent form separate pages.
            for (int i = 0; i < fields.Length; i++)
            {
                var field = fields[i];
                var grp = new List<CustomerFieldInfo>();
                if (field.IsEmailField)
                {
                    while ((i < fields.Length) && fields[i].IsEmailField)
                    {
                        grp.Add(fields[i]);
                        i++;
                    }
                    // Steps back one so that the for loop's increment lands on the first field
                    // after the run.
                    i--;
                }
                else if (field.IsPhoneField)
                {
                    while ((i < fields.Length) && fields[i].IsPhoneField)
                    {
                        grp.Add(fields[i]);
                        i++;
                    }
                    i--;
                }
                else
                {
                    grp.Add(field);
                }

                yield return grp.ToArray();
            }
        }

        /// <summary>
        /// Counts fields through the groups in order. This gives the same index as in fields,
        /// because grouping keeps the order and places each field once. Matching is by reference,
        /// so a null or foreign field gives -1.
        /// </summary>
        int GetOriginalFieldIndex(CustomerFieldInfo field)
        {
            int idx = 0;
            var flds = GroupFields().ToArray();
            foreach (var grp in flds)
            {
                foreach (var fld in grp)
                {
                    if (fld == field)
                        return idx;
                    idx++;
                }
            }
            return -1;
        }

        void SetResolution(CustomerFieldInfo field, string resolution)
        {
            // Null fields come from slots the group lacks and are skipped without raising the
            // event.
            if (field != null)
            {
                var idx = GetOriginalFieldIndex(field);
                resolutions[idx] = resolution;
                if (ResolutionSelected != null)
                    ResolutionSelected(field, resolution, !field.IsPhoneField && !field.IsEmailField);
            }
        }

        string GetResolution(CustomerFieldInfo field)
        {
            var idx = GetOriginalFieldIndex(field);
            // A field not found gives null rather than reading the array.
            if (idx < 0)
                return null;
            return resolutions[idx];
        }

        ISpanned FormatPhone(int col, string phone)
        {
            string letter = "?";
            switch (col)
            {
                case HomeRowIdx:
                    letter = "H";
                    break;
                case CellRowIdx:
                    letter = "C";
                    break;
                case WorkRowIdx:
                    letter = "W";
                    break;
            }
            var str = string.Format("<b>{0}</b>: {1}", letter, Utils.FormatPhone(phone));
            return Android.Text.Html.FromHtml(str);
        }
    }

    /// <summary>
    /// Describes one customer field through a getter and a setter over CustomerSave. This lets the
    /// adapter read both records and compare values without knowing which property is involved.
    /// </summary>
    public class CustomerFieldInfo
    {
        Func<CustomerSave, string> getter;
        Action<CustomerSave, string> setter;

        public CustomerFieldInfo(CustomerField field, string name, Func<CustomerSave, string> getter, Action<CustomerSave, string> setter)
        {
            this.Field = field;
            this.Name = name;
            this.getter = getter;
            this.setter = setter;
        }

        public CustomerField Field { get; private set; }

        public string Name { get; private set; }

        public string GetValue(CustomerSave customer)
        {
            return getter(customer);
        }

        public void SetValue(CustomerSave customer, string value)
        {
            setter(customer, value);
        }

        public bool IsEmailField
        {
            // These two checks decide how fields are grouped and which page layout a group gets.
            get { return (Field == CustomerField.Email) || (Field == CustomerField.EmailAlt); }
        }

        public bool IsPhoneField
        {
            get { return (Field == CustomerField.CellPhone) || (Field == CustomerField.DayPhone) || (Field == CustomerField.EvePhone); }
        }
    }
}
