/*
 * Binds each row of a list of tires awaiting tracker registration to its
 * TrackedTireToRegisterItemModel through MvvmCross fluent bindings. The base adapter passes each
 * row's view and a shared binding set to SetupBindings. Each private Bind helper finds one child
 * control in that row by resource id and adds binding descriptions to the set. A plain text view
 * shows the tire number. Five labelled line items each get a caption and a value. Nothing takes
 * effect until the set is applied after all helpers have run.
 */
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Views;
using Android.Widget;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Registration;
using Belvabex.ToolboxTouch.Droid.App.Adapters.Base;
using Belvabex.ToolboxTouch.Droid.App.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Belvabex.ToolboxTouch.Droid.App.Adapters.Tracker
{
    public class TrackerRegistrationListViewAdapter : BaseMvxAdapter<TrackedTireToRegisterItemModel>
    {
        public TrackerRegistrationListViewAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext) 
        {
        }

        public override void SetupBindings(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            BindTireId(bindingSet, view);
            BindPurchaseType(bindingSet, view);
            BindDotAge(bindingSet, view);
            BindRtd1(bindingSet, view);
            BindRtd2(bindingSet, view);
            BindCasing(bindingSet, view);

            // Apply comes after every helper because it only activates the descriptions already
            // added to the set, so any binding registered after this call would stay inactive.
            bindingSet.Apply();
        }

        /// <summary>
        /// Rows get no extra styling here beyond what the row layout itself defines.
        /// </summary>
        public override void StyleView(View view) { }



        private void BindTireId(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            // The lookup is scoped to this row's view, so the id must exist in the row layout used
            // by this adapter.
            var tireId = view.FindViewById<TextView>(Resource.Id.tireId_ltci_tracker_registration);
            bindingSet.Bind(tireId)
                      .For(c => c.Text)
                      .To(vm => vm.TireNumber);
        }

        private void BindPurchaseType(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            // Each tight line item takes two bindings from the same row model: Label gets the
            // caption text and Value gets the data.
            var purchaseType = view.FindViewById<InputLineItem_TextView_Tight>(Resource.Id.purchaseType_ltci_tracker_registration);
            bindingSet.Bind(purchaseType)
                      .For(c => c.Label)
                      .To(vm => vm.PurchaseTypeLabelText);

            bindingSet.Bind(purchaseType)
                      .For(c => c.Value)
                      .To(vm => vm.LocalizatedPurchaseCategory);
        }

        private void BindDotAge(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            var dotAge = view.FindViewById<InputLineItem_TextView_Tight>(Resource.Id.dotAge_ltci_tracker_registration);
            bindingSet.Bind(dotAge)
                      .For(c => c.Label)
                      .To(vm => vm.DOTAgeLabelText);

            bindingSet.Bind(dotAge)
                      .For(c => c.Value)
                      .To(vm => vm.DOTAge);
        }
        /// <summary>
        /// Same label-plus-value pattern, showing the stock first RTD value.
        /// </summary>
        private void BindRtd1(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            var rtd1 = view.FindViewById<InputLineItem_TextView_Tight>(Resource.Id.rtd1_ltci_tracker_registration);
            bindingSet.Bind(rtd1)
                      .For(c => c.Label)
                      .To(vm => vm.RTD1LabelText);
                      
            bindingSet.Bind(rtd1)
                      .For(c => c.Value)
                      .To(vm => vm.StockRtd1);
        }
        /// <summary>
        /// Same pattern as BindRtd1, using the stock second RTD value.
        /// </summary>
        private void BindRtd2(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            var rtd2 = view.FindViewById<InputLineItem_TextView_Tight>(Resource.Id.rtd2_ltci_tracker_registration);
            bindingSet.Bind(rtd2)
                      .For(c => c.Label)
                      .To(vm => vm.RTD2LabelText);
                      
            bindingSet.Bind(rtd2)
                      .For(c => c.Value)
                      .To(vm => vm.StockRtd2);
        }
        private void BindCasing(MvxFluentBindingDescriptionSet<IMvxBindingContextOwner, TrackedTireToRegisterItemModel> bindingSet, View view)
        {
            // The casing line lives under the productName id in the layout.
            var casing = view.FindViewById<InputLineItem_TextView_Tight>(Resource.Id.productName_ltci_tracker_registration);
            bindingSet.Bind(casing)
                      .For(c => c.Label)
                      .To(vm => vm.CasingLabelText);
                      
            // A nested path binds Value to the product name of the model's Casing object rather
            // than to a property of the row model itself.
            bindingSet.Bind(casing)
                      .For(c => c.Value)
                      .To(vm => vm.Casing.ProductName);
        }
    }
}
