/*
 * Blocks a performance-tracking save when any cell's tread depth has grown past the last tracked
 * depth, and shows a dialog naming those wheel positions. IsValid and the message are computed
 * from the cells each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.YardCheck.Inspections.Logic.Save
{
    internal class PerformanceTrackingSaveDecoratorValidator
    {
        private readonly IEnumerable<InspectionDetailCellViewModel> inspectionDetails;
        private readonly IResourceLoader resourceLoader;
        private readonly IDialogManager dialogManager;

        public PerformanceTrackingSaveDecoratorValidator(IResourceLoader resourceLoader, IDialogManager dialogManager,
            IEnumerable<InspectionDetailCellViewModel> inspectionDetails)
        {
            this.inspectionDetails = inspectionDetails;
            this.resourceLoader = resourceLoader;
            this.dialogManager = dialogManager;
        }

        public bool IsValid => !inspectionDetails.Any(x => x.HasIncreasedPerformanceTrackingTreadDepth);

        public async Task ShowValidationMessage()
        {
            var messageButtons = new Dictionary<DialogResponse, string>
            {
                {DialogResponse.Ok, resourceLoader.GetString("DiscardEditing") }
            };
            // The only button is Ok, labelled with the DiscardEditing text, and the dialog's
            // result is not used.
            await dialogManager.ShowMessageAsync(string.Format(InvalidTreadMessage, ValidationMessageFormattedWheels), string.Empty,
                DialogButton.Ok, messageButtons);
        }

        private string InvalidTreadMessage => resourceLoader.GetString("GreaterThanLastTreadDepth");
        private List<string> InvalidTreadWheelPositionsForSave =>
            inspectionDetails.Where(x => x.HasIncreasedPerformanceTrackingTreadDepth)
                             .Select(x => x.MountingPositionLabel)
                             .ToList();

        /// <summary>
        /// Each label gets a newline in front, the parts are joined with commas, and a final
        /// newline is added. For labels A and B this gives newline, A, comma, newline, B, newline.
        /// The result is the format argument for the resource text.
        /// </summary>
        private string ValidationMessageFormattedWheels => string.Join(",",
                                                               InvalidTreadWheelPositionsForSave.Select(x =>
                                                                   Environment.NewLine + x)) + Environment.NewLine;
    }
}
