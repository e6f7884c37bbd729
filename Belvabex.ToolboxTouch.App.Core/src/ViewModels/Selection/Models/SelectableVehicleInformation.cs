/*
 * Presents a vehicle's maker, model and HP as a list item with localized field labels. Replacing
 * Vehicle re-raises notifications for the three derived texts so bound views refresh. The maker
 * name also serves as the main text and the display text. The vehicle may be null, in which case
 * these text properties return null.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models
{
    public class SelectableVehicleInformation : Selectable, IListItem
    {
        private Vehicle vehicle;

        public SelectableVehicleInformation(IResourceLoader resourceLoader, Vehicle vehicle = null)
        {
            Vehicle = vehicle;
            ResourceLoader = resourceLoader;
        }

        public MvxCommand AddNewOdometerReadingCommand { get; set; }

        public IResourceLoader ResourceLoader { get; set; }

        public Vehicle Vehicle
        {
            get => vehicle;
            set
            {
                // SetProperty stores the vehicle before the derived texts are announced, so
                // listeners read the new values.
                SetProperty(ref vehicle, value);
                RaisePropertyChanged(nameof(Make));
                RaisePropertyChanged(nameof(Model));
                RaisePropertyChanged(nameof(HP));
            }
        }

        public string Make => Vehicle?.MakerName;

        public string Model => Vehicle?.ModelName;

        /// <summary>
        /// HP is nullable. When it is absent, the text is null rather than an empty string.
        /// </summary>
        public string HP => Vehicle?.HP?.ToString();

        public string MainText => Make;

        public override string DisplayText => Make;

        /// <summary>
        /// Labels are looked up through ResourceLoader on every read, so ResourceLoader must be set
        /// before a view binds to them.
        /// </summary>
        public string MakeLabel => ResourceLoader.GetString("MAKER");

        public string ModelLabel => ResourceLoader.GetString("Model");

        public string HPLabel => ResourceLoader.GetString("HP");

        public override string AdditionalText { get; }

        public override int? Id => Vehicle.Id;
    }
}
