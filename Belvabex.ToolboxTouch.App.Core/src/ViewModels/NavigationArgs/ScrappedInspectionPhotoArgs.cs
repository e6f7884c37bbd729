/*
 * An immutable set of inputs for the scrapped inspection photo page, set once through the
 * constructor. It holds the inspection id, a set of existing photos, and the currently chosen main
 * and other conditions.
 */
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs
{
    public class ScrappedInspectionPhotoArgs
    {
        public ScrappedInspectionPhotoArgs(
            int scrappedInspectionId, 
            IEnumerable<ScrappedInspectionPhoto> scrappedInspectionPhotos, 
            int? selectedMainConditionId, 
            IEnumerable<Damage> selectedOtherConditions)
        {
            this.ScrappedInspectionId = scrappedInspectionId;
            this.ScrappedInspectionPhotos = scrappedInspectionPhotos;
            this.SelectedMainConditionId = selectedMainConditionId;
            this.SelectedOtherConditions = selectedOtherConditions;
        }

        public int ScrappedInspectionId { get; }
        public IEnumerable<ScrappedInspectionPhoto> ScrappedInspectionPhotos { get; }
        /// <summary>
        /// Nullable, so a caller can pass no main condition at all.
        /// </summary>
        public int? SelectedMainConditionId { get; }
        public IEnumerable<Damage> SelectedOtherConditions { get; }
    }
}
