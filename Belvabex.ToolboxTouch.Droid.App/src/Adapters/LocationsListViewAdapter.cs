/*
 * Binds each row to a fixed layout id, then recolors its four text views from a ToolboxColors
 * palette that is created once per adapter, parsing each color string again on every GetView call.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using Belvabex.Common.App.Core.Colors;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class LocationsListViewAdapter : MvxAdapter
    {
        /// <summary>
        /// These are raw integers, not Resource references; GetView uses them to look up the row
        /// layout and each text view.
        /// </summary>
        private const int LocationItemLayoutId = 2131558523;
        private const int LocationTitleTextId = 2131362648;
        private const int HourLimitTextId = 2131362896;
        private const int ShowMoreLayoutId = 2131362895;
        private const int PublicCountTextId = 2131362901;
        private const int SemiPrivateCountTextId = 2131362894;

        private readonly ToolboxColors colors;

        public LocationsListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            colors = new ToolboxColors();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var rawItem = GetRawItem(position);
            // Recoloring runs after binding on every call, so a reused convertView gets the same
            // colors as a newly inflated row.
            var bindableView = GetBindableView(convertView, rawItem, parent, LocationItemLayoutId);

            var locationText = bindableView.FindViewById<TextView>(LocationTitleTextId);
            locationText.SetTextColor(Color.ParseColor(colors.TextField));

            var hourLimitText = bindableView.FindViewById<TextView>(HourLimitTextId);
            hourLimitText.SetTextColor(Color.ParseColor(colors.SecondaryText));

            // Both count labels are found inside this nested view rather than the whole row, so if
            // it is missing, the next lookup throws NullReferenceException.
            var showMoreLayout = bindableView.FindViewById(ShowMoreLayoutId);
            var publicCount = showMoreLayout.FindViewById<TextView>(PublicCountTextId);
            publicCount.SetTextColor(Color.ParseColor(colors.SecondaryText));

            var semiPrivateCount = showMoreLayout.FindViewById<TextView>(SemiPrivateCountTextId);
            semiPrivateCount.SetTextColor(Color.ParseColor(colors.SecondaryText));
            return bindableView;
        }
    }
}
