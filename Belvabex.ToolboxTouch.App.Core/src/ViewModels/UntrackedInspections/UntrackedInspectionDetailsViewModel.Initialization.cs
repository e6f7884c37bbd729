/*
 * Sets up the details page for one mounting position of an untracked inspection. Prepare stores
 * the navigation arguments, and Initialize copies the inspection, fleet id and mounting position
 * out of them. It then loads the fleet's new tires, retreads and the damage list, and fills the
 * page. A new detail gets the full damage list and the casing choices that match the position. An
 * existing detail has its saved damage, photo flag and product restored.
 * CreateCurrentUntrackedInspectionDetail turns the current selections back into a detail object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Models.FleetItems;
using Belvabex.ToolboxTouch.App.Core.Models.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : BaseViewModel, IMvxViewModel<UntrackedInspectionDetailsArgs>
    {
        private int fleetId;
        private List<FleetNewTire> fleetNewTires;
        private List<FleetRetread> fleetRetreads;
        private UntrackedInspectionDetailsArgs navigationArgs;
        private UntrackedInspection untrackedInspection;
        private IEnumerable<UntrackedInspectionDetail> currentInspectionDetails;
        private string mountingPositionCode;
        private string mountingPositionDescription;

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, and Initialize dereferences navigationArgs at
        /// once, so it needs Prepare to have received non-null arguments.
        /// </summary>
        public void Prepare(UntrackedInspectionDetailsArgs parameter)
        {
            navigationArgs = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            untrackedInspection = navigationArgs.UntrackedInspection;
            fleetId = untrackedInspection.FleetId;
            mountingPositionCode = navigationArgs.CurrentMountingPositionCode;
            mountingPositionDescription = navigationArgs.CurrentMountingPositionDescription;

            // Both fleet lookups use fleetId, which is only set on the line above from the
            // inspection.
            fleetNewTires = await fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(fleetId);
            fleetRetreads = await fleetService.GetFleetRetreadsAsync(fleetId);
            currentInspectionDetails = untrackedInspection.Details;
            // Damages must be loaded before PopulatePageCollections, because both of its branches
            // build the Damages dictionary from it; ToDictionary throws if two damages share an
            // Id.
            damages = await masterService.GetDamagesAsync();

            PopulatePageCollections();
        }

        private void PopulatePageCollections()
        {
            // A null current detail means the position has nothing recorded yet, so the page shows
            // all damages and the casing choices; otherwise the saved values are restored and the
            // casing list is left untouched.
            if (navigationArgs.CurrentUntrackedInspectionDetail == null)
            {
                Damages = damages.ToDictionary(d => d.Id, d => d.Name);
                PopulateCasingCollection();
                return;
            }

            PopulateCurrentInspectionDetail(navigationArgs.CurrentUntrackedInspectionDetail);
        }

        private void PopulateCasingCollection()
        {
            // The list is reset to two blank entries with no selection first, so a position with
            // no matching casing item still shows that placeholder.
            CasingCollection.ModelList = new string[] {"", ""};
            CasingCollection.SelectedModel = null;

            var viewListItems = GetFleetTireListItems();
            // Only the first list item whose casing key equals the mounting position code is used;
            // its CasingKeys replace the placeholder and it is marked as selected.
            var currentCasingTypeListItem = viewListItems.FirstOrDefault(i =>
                i.GetViewListItemCasingKey() == mountingPositionCode);
            if (currentCasingTypeListItem != null)
            {
                CasingCollection.ModelList = currentCasingTypeListItem.CasingKeys;
                currentCasingTypeListItem.Selected = true;
                CasingCollection.SelectedModel = currentCasingTypeListItem;
            }
        }

        private void PopulateCurrentInspectionDetail(UntrackedInspectionDetail currentInspectionDetail)
        {
            // On a dictionary, FirstOrDefault returns the default key/value pair rather than null
            // when the saved DamageId matches no key.
            tireCondition = currentInspectionDetail.DamageId;
            Damages = damages.ToDictionary(d => d.Id, d => d.Name);
            TireCondition = Damages.FirstOrDefault(s => s.Key == tireCondition);
            // A photo counts as included only when ImagePath has non-whitespace text.
            IsPhotoIncluded = !string.IsNullOrWhiteSpace(currentInspectionDetail.ImagePath);
            ProductKeyModel = currentInspectionDetail.ProductKeyModel;
        }

        /// <summary>
        /// TireCondition?.Key is null when no condition was picked, so the new detail then carries
        /// no damage.
        /// </summary>
        private UntrackedInspectionDetail CreateCurrentUntrackedInspectionDetail()
        {
            return new UntrackedInspectionDetail(mountingPositionCode, TireCondition?.Key, IsPhotoIncluded,
                SelectedCasing);
        }
    }
}
