using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Belvabex.ToolboxTouch.Droid.App.Views.VehicleLayout.GridItems
{
	/// <summary>
	/// The text of a vehicle layout cell (an axle number or a wheel position), centred in the
	/// cell and filling it.
	/// </summary>
	public class VehicleLayoutCenteredTextView : TextView
	{
		/// <summary>The text size (in sp) when none is given.</summary>
		public const float DefaultTextSize = 12;

		public VehicleLayoutCenteredTextView(Context context, string text, float textSize = DefaultTextSize)
			: base(context)
		{
			Text = text;
			Gravity = GravityFlags.Center;
			SetTextSize(ComplexUnitType.Sp, textSize);
			LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}
	}
}
