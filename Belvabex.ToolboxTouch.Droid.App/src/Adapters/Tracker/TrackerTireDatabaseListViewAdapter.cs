/*
 * Binds each tracked tire row to a TrackedTireView: the tire number goes into a text view, and the
 * casing product name and tire status go into two stacked label/value controls. The label text
 * comes from an IResourceLoader resolved from the MvvmCross IoC container when the adapter is
 * built. SetupBindings runs the three bind helpers against one binding set and applies it once at
 * the end. StyleView adds no styling.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.Converters;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Converters;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{
    public class TrackerTireDatabaseListViewAdapter : BaseMvxAdapter<TrackedTireView>
    {
        private readonly IResourceLoader resourceLoader;

        public TrackerTireDatabaseListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
            // Resolved once per adapter rather than per row; Resolve throws if no IResourceLoader
            // is registered.
            resourceLoader = Mvx.IoCProvider.Resolve<IResourceLoader>();
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireView> bindingSet, View view)
        {
            BindTireId(bindingSet, view);
            BindCasing(bindingSet, view);
            BindStatus(bindingSet, view);
            bindingSet.Apply();
        }

        /// <summary>
        /// Left empty because these rows need no styling beyond their layout.
        /// </summary>
        public override void StyleView(View view)
        {
        }

        private void BindTireId(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireView> bindingSet, View view)
        {
            var tireIdText = view.FindViewById<TextView>(Resource.Id.tireIdNumberText);

            bindingSet.Bind(tireIdText)
                .For(control => control.Text)
                .To(vm => vm.TireNumber);
        }

        private void BindCasing(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireView> bindingSet, View view)
        {
            var casing = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireCasing);
            // The label is set directly, not bound, so it is fixed text looked up by the "Casing"
            // key and does not change with the row's data.
            casing.Label = resourceLoader.GetString("Casing");

            bindingSet.Bind(casing)
                .For(control => control.Value)
                .To(vm => vm.NewTireProductName);
        }

        private void BindStatus(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireView> bindingSet, View view)
        {
            var status = view.FindViewById<InputLineItem_TextView_Stacked>(Resource.Id.tireStatus);
            status.Label = resourceLoader.GetString("Status");

            bindingSet.Bind(status)
                .For(control => control.Value)
                .To(vm => vm.TrackedTireStatusEnum)
                .WithConversion<EnumToStringConverter>();
        }
    }
}
