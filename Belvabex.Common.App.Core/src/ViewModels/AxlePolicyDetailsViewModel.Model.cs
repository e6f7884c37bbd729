/*
 * Presents one axle's policy values from a vehicle standard as display strings for a details view.
 * Numbers are formatted with the user culture captured at construction, and "--" stands in for
 * missing values. Labels and yes or no text come from the resource loader. Every property is
 * computed on each read and raises no change notification of its own.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using MvvmCross.ViewModels;
using System.Globalization;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class AxlePolicyDetailsViewModel : MvxNotifyPropertyChanged
    {
        readonly IVehicleStandard standards;
        private readonly IResourceLoader resourceLoader;
        private readonly PressureUnit fleetCountryPressureUnit;
        private readonly CultureInfo currentUserCultureInfo;

        public AxlePolicyDetailsViewModel(IVehicleStandard standards, VehicleLayoutAxle axle, IResourceLoader resourceLoader, IAccountService accountService, PressureUnit fleetCountryPressureUnit)
        {
            this.standards = standards;
            this.Axle = axle;
            this.resourceLoader = resourceLoader;
            // The culture is read once, so a later change to the account culture shows only in a
            // new instance.
            this.currentUserCultureInfo = accountService.CurrentUserCultureInfo;
            this.fleetCountryPressureUnit = fleetCountryPressureUnit;
        }

        public VehicleLayoutAxle Axle { get; }

        public string AxleCode => standards.AxleCode;

        /// <summary>
        /// Example: if the "Axle" resource is "Axle" and the code is "2", the prompt reads "Axle
        /// 2".
        /// </summary>
        public string AxlePrompt => resourceLoader.GetString("Axle") + " " + standards.AxleCode;

        /// <summary>
        /// The type id is cast to AxleType and the enum name is used as the resource key; an id
        /// with no enum member uses its number as the key, and a null lookup shows as empty text.
        /// </summary>
        public string AxleTypePrompt => resourceLoader.GetString(((AxleType)Axle.AxleTypeId).ToString()) ?? "";


        public string RecommendedPSIValue
        {
            get
            {
                if (!standards.Pressure.HasValue)
                {
                    return "--";
                }
                // Formats with the captured user culture rather than the thread culture, so
                // decimal marks follow the account setting.
                return standards.Pressure.Value.ToString(currentUserCultureInfo);
            }
        }

        public string CriticalPSIValue
        {
            get
            {
                if (!standards.MinPSI.HasValue)
                {
                    return "--";
                }
                return standards.MinPSI.Value.ToString(currentUserCultureInfo);
            }
        }

        public string AllowRetreadPrompt => resourceLoader.GetString("AllowRetread");

        public string AllowRetreadValue
        {
            get
            {
                // AllowRetread is a plain bool, so there is no placeholder case and the text is
                // always the localized yes or no.
                if (!standards.AllowRetread)
                {
                    return resourceLoader.GetString("No");
                }

                return resourceLoader.GetString("Yes");
            }
        }

        public string PullPointPrompt => resourceLoader.GetString("PullPointTextBlock");

        public string PullPointValue
        {
            get
            {
                if (!standards.Pullpoint.HasValue)
                {
                    return "--";
                }
                return standards.Pullpoint.Value.ToString(currentUserCultureInfo);
            }
        }

    }
}
