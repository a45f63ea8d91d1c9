/*
 * Fills each inventory row with a vehicle's title, formatted price and mileage, stock number, VIN
 * and photo, and shades the chosen row. GetView inflates inventory_row only when no recycled view
 * is passed in. It keeps the row's child views in a ViewHolder stored on the view's Tag, so reused
 * rows skip the lookups. Photos are requested from UrlImageStore under a hash of the URL. The
 * owning fragment sets SelectedRow and then calls NotifyDataSetChanged to move the highlight.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using LorleTro.Models;
using Android.Views;
using Android.Content;
using LorleTro.Common;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace VinMobileA
{
	public class InventoryAdapter : BaseListAdapter<Vehicle>
	{
		/// <summary>
		/// Position of the highlighted row; the starting value of -1 matches no position, so no row
		/// is shaded.
		/// </summary>
		public int SelectedRow = -1;

        public InventoryAdapter(Context context, int textViewResourceId, List<Vehicle> _items) : base(context, textViewResourceId, _items) 
        {
            SelectedRow = -1;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;

            View view = convertView;
            if (view == null)
            {
                LayoutInflater inflater = (LayoutInflater)Owner.GetSystemService(Context.LayoutInflaterService);
                view = inflater.Inflate(Resource.Layout.inventory_row, null);

                holder = new ViewHolder();
                holder.tvVehicleDescription = view.FindViewById<TextView>(Resource.Id.inventory_row_description);
                holder.tvPriceValue = view.FindViewById<TextView>(Resource.Id.inventory_row_price_value);
                holder.tvMilesValue = view.FindViewById<TextView>(Resource.Id.inventory_row_miles_value);
                holder.tvStockValue = view.FindViewById<TextView>(Resource.Id.inventory_row_stock_value);
                holder.tvVINValue = view.FindViewById<TextView>(Resource.Id.inventory_row_vin_value);

                holder.lblPriceValue = view.FindViewById<TextView>(Resource.Id.inventory_row_price_value2);
                holder.lblMilesValue = view.FindViewById<TextView>(Resource.Id.inventory_row_miles_value2);
                holder.lblStockValue = view.FindViewById<TextView>(Resource.Id.inventory_row_stock_value2);
                holder.lblVINValue = view.FindViewById<TextView>(Resource.Id.inventory_row_vin_value2);

                holder.img = view.FindViewById<ImageView>(Resource.Id.inventory_row_image);

                view.Tag = holder;
            }
            else
            {
                // A recycled row may still show the previous vehicle's photo, so the image is put
                // back to the car_no_img placeholder before the new vehicle is bound.
                holder = (ViewHolder)view.Tag;
                if (holder.img.Drawable != null)
                {
                    holder.img.SetImageResource(Resource.Drawable.car_no_img);
                }
            }

            var vehicle = items[position];

            holder.tvVehicleDescription.Text = vehicle.Title;
            holder.tvPriceValue.Text = LorleTro.Common.Utils.FormatFloatAsPrice(vehicle.LotPrice);
            holder.tvMilesValue.Text = LorleTro.Common.Utils.FormatInt(vehicle.Mileage);
            holder.tvStockValue.Text = vehicle.StockNumber;
            holder.tvVINValue.Text = vehicle.VIN;

            // The row position is recorded both on the image view's Tag and in the ImageWrapper
            // handed to the image store.
            holder.img.Tag = position;
            if (vehicle.PhotoUrl != null)
            {
                var image = holder.img;
                ImageWrapper iw = new ImageWrapper(image, position);
                var drawable = UrlImageStore.DefaultRequestImage(Utils.GetHashForString(vehicle.PhotoUrl),vehicle.PhotoUrl, iw);
                // A non-null drawable is shown at once; on null the image keeps the placeholder or
                // whatever it already holds.
                if (drawable != null)
                    image.SetImageDrawable(drawable);
            }

            // The background is set on every call because a recycled view may still carry the
            // previous row's shading.
            if (SelectedRow != position)
            {
                view.SetBackgroundColor(Color.Rgb(255, 255, 255));
            }
            else
            {
                view.SetBackgroundColor(Color.Rgb(227, 227, 227));
            }

            return view;
        }

        public override void AddItem(LorleTro.Models.Vehicle vehicle)
        {
            items.Add(vehicle);
            NotifyDataSetChanged();
        }

        public override void AddItems(List<LorleTro.Models.Vehicle> vehicles)
        {
            items.AddRange(vehicles);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Extends Java.Lang.Object because an Android view's Tag can only hold Java objects.
        /// </summary>
        internal class ViewHolder : Java.Lang.Object
        {
            public TextView tvVehicleDescription;
            public TextView tvPriceValue;
            public TextView tvMilesValue;
            public TextView tvStockValue;
            public TextView tvVINValue;

            public TextView lblPriceValue;
            public TextView lblMilesValue;
            public TextView lblStockValue;
            public TextView lblVINValue;

            public ImageView img;
        }
	}
}
