/*
 * Fills each row of a list of unsent yard checks from an UnsentYardCheckItem. The group's date,
 * the vehicle count, the status and the upload date each go to their own label through bindings.
 * The status value also changes its text color with IsLocked. StyleView sets the row background
 * and a base label color for the value fields. All colors come from one ToolboxColors instance
 * made in the constructor, and their strings are parsed into Android colors each time they are
 * used.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Colors;
using Belvabex.ToolboxTouch.App.Core;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.App.Core.Models.YardCheck;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;

// ReSharper disable RedundantExtendsListEntry
namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class UnsentYardCheckListViewAdapter : BaseMvxAdapter<UnsentYardCheckItem>
    {
        private readonly ToolboxColors colors;

        public UnsentYardCheckListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            colors = new ToolboxColors();
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, UnsentYardCheckItem> bindingSet, View view)
        {
            // The date is read through the group nested in the item and formatted by
            // DateFormatWithTodayTextConverter before it is shown.
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.yardCheck_date_label))
                .For(lbl => lbl.Text)
                .To(vm => vm.UntrackedVehicleInspectionGroup.Date)
                .WithConversion<DateFormatWithTodayTextConverter>();

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.VehiclesCountLabel))
                .For(lbl => lbl.Text)
                .To(vm => vm.VehiclesLabel);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.vehiclesListCountText))
                .For(lbl => lbl.Text)
                .To(vm => vm.VehiclesCountValue);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.statusLabel))
                .For(lbl => lbl.Text)
                .To(vm => vm.StatusLabel);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.statusValueLabel))
                .For(lbl => lbl.Text)
                .To(vm => vm.StatusValue);

            // A second binding on the same label drives its text color rather than its text.
            // ForBool maps the IsLocked boolean onto one of the two parsed colors, either critical
            // or text field.
            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.statusValueLabel))
                .For("TextColor")
                .To(vm => vm.IsLocked)
                .WithDictionaryConversion(DictionaryConversionHelper.ForBool(Color.ParseColor(colors.Critical), Color.ParseColor(colors.TextField)));

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.dateUploadedLabel))
                .For(lbl => lbl.Text)
                .To(vm => vm.UploadDatePrompt);

            bindingSet.Bind(view.FindViewById<TextView>(Resource.Id.dateUploadedValueLabel))
                .For(lbl => lbl.Text)
                .To(vm => vm.UploadDateValue);

            bindingSet.Apply();
        }

        public override void StyleView(View view)
        {
            // The status value label gets a fixed color below and also has a binding on IsLocked,
            // so whichever of StyleView and that binding runs last decides the color shown.
            view.SetBackgroundColor(Color.ParseColor(colors.Background));

            // The null-conditional calls let a layout leave out any of these value labels without
            // failing here.
            view.FindViewById<TextView>(Resource.Id.vehiclesListCountText)
                ?.SetTextColor(Color.ParseColor(colors.Label));

            view.FindViewById<TextView>(Resource.Id.statusValueLabel)
                ?.SetTextColor(Color.ParseColor(colors.Label));

            view.FindViewById<TextView>(Resource.Id.dateUploadedValueLabel)
                ?.SetTextColor(Color.ParseColor(colors.Label));
        }
    }
}
