/*
 * An item model for one tire waiting to be registered, filled by a caller through plain settable
 * properties. The DOT age is formatted from the week and year, and the localized label texts are
 * fetched lazily. The label caches are static, so every instance shares them: the first read
 * fetches the text through that instance's loader, and the result stays cached after that. The
 * purchase category text is cached per instance instead. MoreActionsCommand publishes a message
 * carrying this item, so whatever subscribes to that message handles the action.
 */
using Belvabex.ToolboxTouch.App.Core.Command;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using System;
using Belvabex.ToolboxTouch.Domain.Model;
using System.Text;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using Belvabex.ToolboxTouch.App.Core.Messages.Tracker.Registration;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Tracker.Registration
{
    public class TrackedTireToRegisterItemModel
    {
        #region Fields
        private readonly IResourceLoader resourceLoader;
        private readonly IMvxMessenger messenger;
        private string localizedPurchaseCategory;

        // Localized labels (having them here avoids
        // a level of calculation upon accessing items in lists.)
        private static string _purchaseTypeLabelText;
        /// <summary>
        /// These caches are never cleared, so each label is fetched at most once while it stays
        /// non-empty.
        /// </summary>
        private static string _dotAgeLabelText;
        private static string _rtd1LabelText;
        private static string _rtd2LabelText;
        private static string _casingLabelText;
        #endregion

        public TrackedTireToRegisterItemModel(IResourceLoader resourceLoader, IMvxMessenger messenger)
        {
            this.resourceLoader = resourceLoader;
            this.messenger = messenger;

            MoreActionsCommand = new TrackerTrackedMvxCommand(DoMoreActions);
        }

        #region Properties
        public TrackedTireRetreadHistory RetreadHistory { get; set; }
        public IMvxCommand MoreActionsCommand { get; set; }

        public string TireNumber { get; set; }

        public double? StockRtd1 { get; set; }
        public double? StockRtd2 { get; set; }

        public string DOTAge
        {
            get
            {
                // Both parts are required; if either is null, the age is an empty string rather
                // than a partial value.
                if (DOTWeek == null || DOTYear == null)
                    return string.Empty;

                // D2 pads to at least two digits, so week 5 and year 21 give "0521"; a four-digit
                // year such as 2021 would give "052021".
                return $"{DOTWeek:D2}{DOTYear:D2}";
            }
        }

        public int? DOTWeek { get; set; }

        public int? DOTYear { get; set; }

        public int? DOTRetreadWeek { get; set; }
        public int? DOTRetreadYear { get; set; }


        public bool IsRetread { get; set; }

        public PurchaseCategory PurchaseCategory { get; set; }
        public int? ExistingMileage { get; set; }
        public int? ExistingHours { get; set; }
        public FleetNewTire Casing { get; set; }
        public double? Price { get; set; }
        public int? PriceCurrencyId { get; set; }

        public int FleetDepotId { get; set; }

        public DateTime StockDateTime { get; set; }
        public bool IsPurchasedAsNewTire { get; set; }


        public string LocalizatedPurchaseCategory
        {
            get
            {
                // Once the text is cached, later changes to PurchaseCategory do not update it; an
                // empty resource result is fetched again on every read.
                if (String.IsNullOrEmpty(this.localizedPurchaseCategory))
                {
                    this.localizedPurchaseCategory = resourceLoader.GetString(PurchaseCategory.GetResourceCode());
                }

                return this.localizedPurchaseCategory;
            }
        }

        public string PurchaseTypeLabelText
        {
            get
            {
                if (String.IsNullOrEmpty(_purchaseTypeLabelText))
                {
                    // The colon is appended once, at caching time, so every later read returns the
                    // same text with the colon.
                    _purchaseTypeLabelText = resourceLoader.GetString("PurchaseType") + ":";
                }

                return _purchaseTypeLabelText;
            }
        }

        public string DOTAgeLabelText
        {
            get
            {
                if (string.IsNullOrEmpty(_dotAgeLabelText))
                {
                    _dotAgeLabelText = resourceLoader.GetString("DotAge") + ":";
                }

                return _dotAgeLabelText;
            }
        }

        public string RTD1LabelText
        {
            get
            {
                if (string.IsNullOrEmpty(_rtd1LabelText))
                {
                    _rtd1LabelText = resourceLoader.GetString("RTD1") + ":";
                }

                return _rtd1LabelText;
            }
        }

        public string RTD2LabelText
        {
            get
            {
                if (string.IsNullOrEmpty(_rtd2LabelText))
                {
                    _rtd2LabelText = resourceLoader.GetString("RTD2") + ":";
                }

                return _rtd2LabelText;
            }
        }

        public string CasingLabelText
        {
            get
            {
                if (string.IsNullOrEmpty(_casingLabelText))
                {
                    _casingLabelText = resourceLoader.GetString("Casing") + ":";
                }

                return _casingLabelText;
            }
        }

        #endregion


        #region Actions

        /// <summary>
        /// Publishes this instance so the subscriber knows which tire the actions apply to.
        /// </summary>
        private void DoMoreActions()
        {
            messenger.Publish(new TrackedTireToRegisterMoreActionsSelectedMessage(this));
        }
        #endregion
    }
}
