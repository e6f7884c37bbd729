/*
 * An adapter shows each Vehicle as a list row with a photo, a number, a maker name and a status
 * line. The constructor reads one localized prefix from the resource loader once, and every row's
 * status text reuses that prefix through a string format converter. No extra styling is applied.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters
{
    public class VehiclePageListViewAdapter : BaseMvxAdapter<Vehicle>
    {
        /// <summary>
        /// Holds the localized text for the resource key "LastInspected", loaded once per adapter
        /// and not reloaded for each row.
        /// </summary>
        private readonly string lastInspected;
        public VehiclePageListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            // The resource loader is taken from the MvvmCross IoC container, so an IResourceLoader
            // must already be registered when this adapter is built.
            var resourceLoader = Mvx.IoCProvider.Resolve<IResourceLoader>();
            lastInspected = resourceLoader.GetString("LastInspected");
        }
        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, Vehicle> bindingSet, View? view)
        {
            var vwPhoto = view.FindViewById<ImageView>(Resource.Id.VehiclePhoto);
            var txtCarCNo = view.FindViewById<TextView>(Resource.Id.CarAndCompanyNo);
            var txtLastInspected = view.FindViewById<TextView>(Resource.Id.lastInspectedTextView);
            var txtStatus = view.FindViewById<TextView>(Resource.Id.statusTextView);
            // ImageSource is a path, and PathToBitmapConverter turns it into the bitmap that
            // BindBitmap sets on the image view.
            bindingSet.Bind(vwPhoto).For(control => control.BindBitmap()).To(vm => vm.ImageSource).WithConversion<PathToBitmapConverter>();
            bindingSet.Bind(txtCarCNo).For(control => control.Text).To(vm => vm.Number);
            // The view id reads "lastInspected", but it is bound to MakerName, while the
            // last-inspection value goes to the status view below.
            bindingSet.Bind(txtLastInspected).For(control => control.Text).To(vm => vm.MakerName);
            // The format is the loaded prefix plus " {0}". With prefix P and date text D, the view
            // shows "P D".
            bindingSet.Bind(txtStatus).For(control => control.Text).To(vm => vm.LastInspectionDateTimeText).WithConversion<StringFormatConverter>(lastInspected + " {0}");
        }
        public override void StyleView(View? view)
        {
        }
    }
}
