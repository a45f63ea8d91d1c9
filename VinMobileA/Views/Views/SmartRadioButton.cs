/*
 * Radio button that keeps its button drawable to itself and draws it beside the text instead of at
 * the view's edge. SetButtonDrawable only stores the drawable. OnDraw lets the base class draw
 * first, then places the stored drawable next to the measured text according to gravity and layout
 * direction.
 */
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.Widget;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Views;
using System;
using Android.App;
using Android.OS;
using Android.Media;
using Android.Content.PM;
using Android.Provider;
using Android.Net;


namespace VinMobileA.Views.Views
{
	/// <summary>
	/// Registers the class under this Java name so layouts can refer to it.
	/// </summary>
	[Register("com.obbera.vinmobile.views.SmartRadioButton")]
	public class SmartRadioButton : RadioButton
	{
		private Drawable buttonDrawable;

		public SmartRadioButton(Context context) : base(context) {}
		public SmartRadioButton(Context context, IAttributeSet attrs) : base(context, attrs) {}
		public SmartRadioButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}
		/// <summary>
		/// Used by the runtime when wrapping an existing Java instance.
		/// </summary>
		public SmartRadioButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override void SetButtonDrawable(Drawable d)
        {
		    // The base class is not given the drawable, so it does not draw it itself.
		    this.buttonDrawable = d;
	    }

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);  

			if (this.buttonDrawable != null)
            {
				// Copies the current checked and pressed state so a state-list drawable shows the
				// matching image.
				this.buttonDrawable.SetState (this.GetDrawableState ());    
				var height = this.buttonDrawable.IntrinsicHeight;
				var width = this.buttonDrawable.IntrinsicWidth;

				var textWidth = (int)Layout.Paint.MeasureText(this.TextFormatted, 0, this.Text.Length);

				var left = 0;
				if((this.Gravity & GravityFlags.HorizontalGravityMask) == GravityFlags.CenterHorizontal) {
					// Example: a Width of 200 and text 80 wide give left 60, the start of the
					// centred text.
					left = Width/2 - textWidth/2;
				}
				else if((this.Gravity & GravityFlags.HorizontalGravityMask) == GravityFlags.Right) {
					left = Width - textWidth;
				}

				var right = left + textWidth;

				var top = 0;
				if((this.Gravity & GravityFlags.VerticalGravityMask) == GravityFlags.CenterVertical) {
					// Example: a Height of 48 and a 24-pixel drawable give top 12.
					top = Height/2 - height/2;
				}
				else if((this.Gravity & GravityFlags.VerticalGravityMask) == GravityFlags.Bottom) {
					top = Height - height;
				}
				else if((this.Gravity & GravityFlags.VerticalGravityMask) == GravityFlags.Top) {
					top = (Height - height)/2;
				}

				var bottom = top+height ;


				// In right-to-left layouts the drawable follows the text's right edge; otherwise
				// it ends at the text's left edge.
				if (this.LayoutDirection == LayoutDirection.Rtl)
                {
					this.buttonDrawable.SetBounds (right, top, right + width, bottom);
				}
                else
                {
					this.buttonDrawable.SetBounds (left - width, top, left, bottom);
				}

				this.buttonDrawable.Draw (canvas);
			}
		}
	}
}
