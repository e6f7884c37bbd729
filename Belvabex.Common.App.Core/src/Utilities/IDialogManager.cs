using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Models.Dialog;

namespace Belvabex.Common.App.Core.Utilities
{
    /// <summary>
    /// Each value names a set of buttons shown together, so adding a member means every
    /// implementation must learn which buttons it draws.
    /// </summary>
    public enum DialogButton
    {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel,
        YesNoModifiedCancel,
        ConfirmCancel,
        ContinueCancel,
        DiscardCancel,
        RefreshCancel,
        // Scrap, Stock, Cancel
        ScrapStockCancel,
        // CreateNew, AddToExisting, and Cancel when a Cancel label is given
        CreateNewAddExisting,
        // UploadWithout (upload only), UploadWith (upload and send the report), Edit, Cancel
        UploadWithorWithoutStatus,
        MountCancel,
        // InnerTire, OuterTire, Cancel
        DualWheelAxisTireSelection,
        // Vehicle, InnerTire, OuterTire, Cancel
        DualWheelAxisTireSelectionWithVehicle,
        // Vehicle, OuterTire, Cancel
        SingleWheelWithTireSelection,
        EditRemoveCancel,
        EditCancel,
        CreateUniqueIdDiscardCancel,
        DeleteCancel,
        Dismiss,
        AddSensorCancel,
        // InspectVehicle, Cancel
        TirematicsSensorMappingMoreOptions,
        // SendImmediateActions, Cancel
        SendImmediateActionCancel,
        // CreateNew (register a new vehicle), UploadWithout (upload only), UploadWith (upload and send immediate actions), Cancel
        UntrackedInspectionVehiclesMoreOptions,
        MoveCancel
    }

    /// <summary>
    /// The buttons a dialog can report, shared across all button sets; None comes first, so it is
    /// the default value of the enum.
    /// </summary>
    public enum DialogResponse
    {
        None,
        Ok,
        Cancel,
        Dismiss,
        ModifiedCancel,
        Save,
        Yes,
        No,
        Close,
        Continue,
        Confirm,
        Discard,
        Refresh,
        Scrap,
        Stock,
        CreateNew,
        ClearAll,
        AddToExisting,
        UploadWith,
        UploadWithout,
        OuterTire,
        InnerTire,
        Vehicle,
        Remove,
        Edit,
        CreateUniqueId,
        Delete,
        AddSensor,
        SendImmediateActions,
        InspectVehicle,
        Move
    }

    public interface IDialogManager
    {
        Task ShowMessageAsync(string message, string title);
        /// <summary>
        /// The button labels are keyed by response, so a label only appears for a response that the
        /// chosen button set produces.
        /// </summary>
        Task<DialogResult> ShowMessageAsync(string message, string title, DialogButton button,
            Dictionary<DialogResponse, string> buttonLabels);
        /// <summary>
        /// Only one plain busy indicator is expected at a time; the message setter and Hide act on
        /// the one currently shown.
        /// </summary>
        void ShowBusyIndicator(string message, string title, bool isIndeterminate);
        void SetBusyIndicatorMessage(string message);
        void HideBusyIndicator();
        /// <summary>
        /// Note the argument order here is title then message, unlike ShowBusyIndicator, which
        /// takes message then title.
        /// </summary>
        void ShowSyncBusyIndicator(string title, string message, string progressInfo);
        void SetSyncBusyIndicatorContent(string title, string message, string progressInfo);
        void HideSyncBusyIndicator();

        /// <summary>
        /// Method to allow the users to enter text via a text input dialog window. 
        /// </summary>
        /// <param name="title">title to display in the window.</param>
        /// <param name="existingText">optional text to display in the input box based on ViewModel property</param>
        /// <param name="confirmText">confirmation action text to display on the dialog</param>
        /// <param name="cancelText">cancellation action text to display on the dialog</param>
        /// <param name="maxInputLength">Maximum number of inputs string length. Set to null for no limits</param>
        /// <returns>Confirm with the entered text in Input, or Cancel.</returns>
        Task<DialogResult> ShowTextInputDialog(string title, string existingText, string confirmText, string cancelText, int? maxInputLength=null);
        /// <summary>
        /// A null result means no date was chosen.
        /// </summary>
        Task<DateTime?> ShowDateDialog();

        Task<SingleChoiceDialogResult> ShowSingleChoiceItemsDialogAsync(string title, IEnumerable<ISingleChoiceDialogItem> items, DialogButton button,
            Dictionary<DialogResponse, string> buttonLabels);
    }
}
