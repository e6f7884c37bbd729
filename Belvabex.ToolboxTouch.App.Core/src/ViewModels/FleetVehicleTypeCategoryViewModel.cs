/*
 * Wraps a fleet vehicle category for display, turning each of its vehicles into a view model that
 * carries its position in the list. The title and image path are read from the category each time
 * they are requested.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Belvabex.ToolboxTouch.Domain.Interfaces;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class FleetVehicleTypeCategoryViewModel
    {
        private readonly FleetVehicleTypeCategory _category;
        private IResourceLoader _resourceLoader;

        public FleetVehicleTypeCategoryViewModel(FleetVehicleTypeCategory category, IResourceLoader resourceLoader)
        {
            _category = category;
            _resourceLoader = resourceLoader;

           
            // When the category or its vehicle list is null, Vehicles stays unset, and
            // VehicleCount then has no collection to count.
            if (category != null)
                if (category.Vehicles != null)
                {
                    // ToList runs the Select once, so positions are fixed in source order: three
                    // vehicles get ItemPosition 0, 1 and 2.
                    int position = 0;
                    Vehicles = new ReadOnlyCollection<VehicleViewModel>(
                        category.Vehicles.Select(p =>
                            new VehicleViewModel(p){ItemPosition = position++}).ToList());
                }

              
        }

        public string Title => _category.Title;

        public int VehicleCount => Vehicles.Count;

        public string ImageSource => $"{"ms-appx:///Assets/Vehicle Layouts/"}{_category.VehicleLayoutId.ToString()}{".png"}";


     
        public IReadOnlyCollection<VehicleViewModel> Vehicles { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
