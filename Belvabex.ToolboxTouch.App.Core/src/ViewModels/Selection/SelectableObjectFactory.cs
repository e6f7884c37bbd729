/*
 * Wraps domain and view-model objects in ISelectable adapters for selection lists, choosing the
 * adapter by the object's runtime type in a single pattern-matching switch. Build handles the
 * model-to-adapter mapping, and BuildPlaceholderSelectable creates a placeholder entry whose text
 * comes from the injected resource loader. The loader is the only state the factory holds, and
 * only the placeholder path uses it.
 */
using System;
using System.Linq;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Vehicles;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class SelectableObjectFactory : ISelectableObjectFactory
    {
        private readonly IResourceLoader resourceLoader;

        public SelectableObjectFactory(IResourceLoader resourceLoader)
        {
            this.resourceLoader = resourceLoader;
        }

        public ISelectable Build(object modelToRebuild)
        {
            // Cases are tested from top to bottom, so an object that matches several patterns gets
            // the earliest one's adapter. For example, a type that implements the layout interface
            // is caught before the concrete model cases below it, so reordering cases can change
            // which adapter is built. A null argument matches no type pattern.
            switch (modelToRebuild)
            {
                case BluetoothDevice device:
                    return new SelectableBluetoothDevice(device);
                case Damage damage:
                    return new SelectableDamage(damage);
                case YardCheckVehicleViewModel yardCheckVehicle:
                    return new SelectableYardCheckVehicle(yardCheckVehicle);
                // This is an interface pattern, so any implementing type lands here unless an
                // earlier case has already matched it.
                case IHasFleetVehicleLayoutWithPermittedTireSizes fleetVehicleSizeGroup:
                    return new SelectableFleetVehicleSizeGroup(fleetVehicleSizeGroup);
                case FleetModel fleetModel:
                    return new SelectableFleetModel(fleetModel);
                case Depot depot:
                    return new SelectableDepot(depot);
                case TrackedTire trackedTire:
                    return new SelectableTrackedTire(trackedTire);
                // Both TrackedTire and TrackedTireView produce SelectableTrackedTire through
                // different constructor overloads. The sensor cases further down work the same
                // way.
                case TrackedTireView view:
                    return new SelectableTrackedTire(view);
                case FleetNewTire newTire:
                    return new SelectableFleetNewTire(newTire);
                case FleetRetread retread:
                    return new SelectableFleetRetread(retread);
                case Company company:
                    return new SelectableCompany(company);
                case DamageGroup damageGroup:
                    // Select is lazy, so each SelectableDamage is created only when
                    // SelectableDamageGroup enumerates the sequence, and fresh instances are
                    // created on every new enumeration.
                    var selectableDamages = damageGroup.Select(damage => new SelectableDamage(damage));
                    return new SelectableDamageGroup(damageGroup, selectableDamages);
                case SearchViewHelper searchViewHelper:
                    return new SelectableSearchViewHelper(searchViewHelper);
                case FleetVehicleDefault vehicle:
                    return new SelectablePolicy(vehicle);
                case SensorData sensorData:
                    return new SelectableSensorData(sensorData);
                case TirematicsSensor sensor:
                    return new SelectableSensorData(sensor);
                case SuggestedService suggestedService:
                    return new SelectableSuggestedService(suggestedService);
                case Size size:
                    return new SelectableSize(size);
                case NewTireBrand newTireBrand:
                    return new SelectableNewTireBrand(newTireBrand);
                case NewTirePattern newTirePattern:
                    return new SelectableNewTirePattern(newTirePattern);
                case RetreadBrand retreadBrand:
                    return new SelectableRetreadBrand(retreadBrand);
                case RetreadPattern retreadPattern:
                    return new SelectableRetreadPattern(retreadPattern);
                case CodeNamespaceValue codeNamespaceValue:
                    return new SelectableCodeNamespaceValue(codeNamespaceValue);
                case TRACode traCode:
                    return new SelectableTraCode(traCode);
                case Vehicle vehicle:
                    return new SelectableVehicle(vehicle);
                case Belvabex.ToolboxTouch.App.Core.Models.ScrappedInspection.Condition condition:
                    return new SelectableCondition(condition);
                // Any type without a case reaches this branch, including newly added models. The
                // message reports the runtime type so the missing case can be added above.
                default:
                    throw new NotImplementedException($"No selectable object factory definition for requested type: {modelToRebuild.GetType()}");
            }
        }

        /// <summary>
        /// placeholderText is a resource key rather than display text. It is resolved through the
        /// resource loader, and the resolved string becomes the placeholder's DisplayText.
        /// </summary>
        public PlaceholderSelectable BuildPlaceholderSelectable(string placeholderText)
        {
            return new PlaceholderSelectable
            {
                DisplayText = resourceLoader.GetString(placeholderText)
            };
        }
    }
}
