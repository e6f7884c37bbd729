/*
 * Wraps a Vehicle for display in a list, passing its fields through as read-only properties and
 * adding a command that shows the vehicle number in a message dialog. ItemPosition and
 * VehicleLayoutId are the only values it stores itself, and they are not copied to or from the
 * wrapped vehicle.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class VehicleViewModel
    {
        private readonly Vehicle _vehicle;
        public VehicleViewModel(Vehicle vehicle)
        {
            // Rejects null up front, since every pass-through property dereferences the wrapped
            // vehicle.
            if (vehicle == null)
            {
                throw new ArgumentNullException(nameof(vehicle));
            }
            _vehicle = vehicle;
            SelectedCommand = new MvxCommand(async () => await Selected());
        }

        public int Id => _vehicle.Id;
        public string Number => _vehicle.Number;
        public DateTime? LastInspectionRelativeDate => _vehicle.LastInspectionRelativeDate;

        public DateTime? LastInspectionDateTime => _vehicle.LastInspectionDateTime;

        public string VehicleTypeName => _vehicle.VehicleTypeName;

        public int ItemPosition { get; set; }

        public MvxCommand SelectedCommand { get; private set; }

        public async Task Selected()
        {
            await UserDialogs.ShowMessageAsync(Number, Number);
        }

        /// <summary>
        /// Formats with the invariant culture; a null Number yields an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}", this.Number);
        }

        public string LastInspected => _vehicle.LastInspected;
        public int? FleetVehicleTypeId => _vehicle.FleetVehicleTypeId;
        public string VehicleLayoutName => _vehicle.VehicleLayoutName;
        public int NoOfDayAgo => _vehicle.NoOfDayAgo;
        public int VehicleLayoutId { get; set; }
    }
}
