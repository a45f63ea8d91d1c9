/*
 * Feeds a spinner a placeholder row followed by a readable label for every AttachmentType,
 * building plain TextViews and reusing a recycled one when offered.
 */
using System;
using Android.Views;
using Android.Widget;
using LorleTro.Common.Model.Attachments;

namespace VinMobileA.Views.Common
{
	/// <summary>
	/// Spinner rows for the attachment type: row 0 is the "Select Type" placeholder, then one row
	/// per AttachmentType in declaration order.
	/// </summary>
	public class AttachmentTypeAdapter : BaseAdapter
	{
		private static readonly Array types = Enum.GetValues(typeof(AttachmentType));

		public override int Count
		{
			get { return types.Length + 1; }
		}

		private static string GetLabel(int position)
		{
			if (position == 0)
				return "Select Type";
			// Position 1 maps to the first declared AttachmentType because row 0 is the
			// placeholder; values without a case here fall back to their enum name.
			switch ((AttachmentType)types.GetValue(position - 1))
			{
				case AttachmentType.TitleApp:
					return "Title Application";
				case AttachmentType.DriversLicense:
					return "Driver's License";
				case AttachmentType.Evalution:
					return "Evaluation";
				case AttachmentType.CustomerDoc:
					return "Customer Document";
			}
			return types.GetValue(position - 1).ToString();
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return new Java.Lang.String(GetLabel(position));
		}

		public override long GetItemId(int position)
		{
			// The id is the row position, so a selected id of 0 means no type was chosen.
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var view = convertView as TextView ?? new TextView(parent.Context);
			view.Text = GetLabel(position);
			return view;
		}
	}
}
