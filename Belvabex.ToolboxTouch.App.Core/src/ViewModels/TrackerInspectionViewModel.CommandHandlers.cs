using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Models;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.Common.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ModelExtensionMethods;
using Belvabex.ToolboxTouch.App.Core.Models.Conditions;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker;
using Belvabex.ToolboxTouch.Domain;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    /// <summary>
    /// Tracker inspection view model.
    /// Implements the <see cref="Belvabex.Common.App.Core.ViewModels.BaseViewModel" />
    /// Implements the <see cref="MvvmCross.ViewModels.IMvxViewModel{Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker.TrackerInspectionNavigationArgs}" />
    /// Implements the <see cref="Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces.IMismatchInspection" />
    /// </summary>
    /// <seealso cref="Belvabex.Common.App.Core.ViewModels.BaseViewModel" />
    /// <seealso cref="MvvmCross.ViewModels.IMvxViewModel{Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.Tracker.TrackerInspectionNavigationArgs}" />
    /// <seealso cref="Belvabex.ToolboxTouch.App.Core.ViewModels.Interfaces.IMismatchInspection" />
    public partial class TrackerInspectionViewModel : BaseViewModel, IMvxViewModel<TrackerInspectionNavigationArgs>, IMismatchInspection, IVehicleLayoutChooserViewModel, IHasValveCap
	{
		/// <summary>
		/// Toggles the demount for known tire.
		/// </summary>
		private void ToggleDemountForKnownTire()
		{
			// Demounting a known tire marks it as pending decision, and toggling
			// back restores it to on vehicle, so the status always follows IsDemount.
			IsDemount = !IsDemount;
			SelectedTireStatus = IsDemount
				? TrackedTireStatus.PendingDecision
				: TrackedTireStatus.OnVehicle;
		}
		/// <summary>
		/// Does the go back command.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task DoGoBackCommand()
		{
			// Without unsaved changes the screen closes at once; with them it closes only on
			// Confirm, and Cancel keeps the user on the inspection.
			if (IsMountingPositionDirty)
			{
				var dialogResult = await ShowDirtyDialog();

				if (dialogResult.Response == DialogResponse.Confirm)
				{
					await navigationService.Close(this);
				}
			}
			else
			{
				await navigationService.Close(this);
			}
		}
		/// <summary>
		/// Does the pressure lock command.
		/// </summary>
		private void DoPressureLockCommand()
		{
			// The lock is stored from the value before the flip, so the saved lock is the state
			// the user just chose, not the one the button offers next.
			TrackedTireInspection.PressureLock = IsPressureEnabled;
			// Invert the button so that it displays the opposite state for a user to tap to use that opposite state.
			IsPressureEnabled = !IsPressureEnabled;

			// An enabled pressure field starts empty for manual entry, while a locked one is
			// refilled from the TPMS reading.
			if (IsPressureEnabled)
			{
				FitmentPressure = null;
			}
			else
			{
				ResetPressureFromTPMS();
			}
		}
		/// <summary>
		/// Does the sensor lock command.
		/// </summary>
		private void DoSensorLockCommand()
		{
			IsSensorEnabled = !IsSensorEnabled;
		}
		/// <summary>
		/// Does the master save command.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task DoMasterSaveCommand()
		{
			LoadingText = "Saving";
			// DoSaveCommand returns true on error, so the screen closes only when the save went
			// through or there was nothing to save.
			var isError = await DoSaveCommand();
			IsLoading = false;
			if (!isError)
				await navigationService.Close(this);
		}
		/// <summary>
		/// Does the save command.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task<bool> DoSaveCommand()
		{
			// The result means "error or cancelled", not "success"; every caller treats false as
			// permission to move on.
			var IsError = false;

			// With no tire mounted in this inspection and no changes on the position, nothing is
			// saved and false is returned.
			if (TireWasMountedDuringTheCurrentInspection || isMountingPositionDirty)
			{
				// A missing first tread depth only triggers a warning, except when an unknown tire
				// is being demounted, where no depth can be recorded.
				if (!FitmentRTD1.HasValue && !(IsDemount && IsCurrentTireUnknown))
				{
					// The warning returns true when the user goes back to the inspection, which
					// stops the save here.
					IsError = await WarnUserNullRtdBeforeSave();
				}

				if (!IsError)
				{
					ValidateAllProperties();

					// Validation errors are ignored for a demounted unknown tire, since its fields
					// cannot be filled in.
					if (!HasErrors || IsTireUnknownAndDemount())
					{
						TrackedTireInspection.IsRotation = false;

						if (IsFitmentInspection)
						{
							TrackedTireInspection.FitmentDamageId = SelectedDamage?.Id;
							TrackedTireInspection.FitmentComment = NotesNewNoteContent;
						}
						else
						{
							TrackedTireInspection.LastInspectionDamageId = SelectedDamage?.Id;
							TrackedTireInspection.LastInspectionComment = NotesNewNoteContent;
							// Valve cap and extended valve flags left unset default to present
							// (true), and the replace flags default to false, so a saved
							// inspection never holds nulls for them.
							TrackedTireInspection.LastInspectionIsCapPresent = TrackedTireInspection.LastInspectionIsCapPresent ?? true;
							TrackedTireInspection.LastInspectionIsExtValve = TrackedTireInspection.LastInspectionIsExtValve ?? true;
							TrackedTireInspection.LastInspectionIsReplace = TrackedTireInspection.LastInspectionIsReplace.GetValueOrDefault();
							TrackedTireInspection.LastInspectionIsExtValveReplace = TrackedTireInspection.LastInspectionIsExtValveReplace.GetValueOrDefault();
						}

						if (IsMounted)
						{
							LoadingText = "Saving";
							// The status is stored as the enum's integer in text form; a position
							// that is not demounted is always saved as on vehicle.
							TrackedTireInspection.TrackedTireStatusId = ((int)(IsDemount
								? SelectedTireStatus
								: TrackedTireStatus.OnVehicle)).ToString();
						}

						// A mount GUID means the tire is already mounted, so only the inspection
						// is saved; without one but with a position code the tire is mounted
						// first.
						if (!string.IsNullOrEmpty(TrackedTireInspection.MountGUID))
						{
							IsError = await SaveInspection();
						}
						else if (!string.IsNullOrEmpty(TrackedTireInspection.MountingPositionCode))
						{
							IsError = await SaveMountTrackedTire();
						}

						if (!IsError)
						{
							if (TrackedTireInspection.TrackedTireInspectionPhotos != null)
							{
								foreach (var photo in TrackedTireInspection.TrackedTireInspectionPhotos)
								{
									if (!string.IsNullOrEmpty(photo.PhotoPath))
									{
										var fileName = string.Empty;
										// The photo name is depot, vehicle number, inspection date
										// and position code joined by underscores; the date part
										// is dropped when no inspection date exists.
										if (TrackedTireInspection.LastInspectionDate.HasValue)
										{
											fileName = $"{SelectedDepot.Name}_{SelectedVehicle.Number}_{TrackedTireInspection.LastInspectionDate.Value.ToFileNameString()}_{TrackedTireInspection.MountingPositionCode}";
										}
										else
										{
											fileName = $"{SelectedDepot.Name}_{SelectedVehicle.Number}_{TrackedTireInspection.MountingPositionCode}";
										}
										await _platformService.SaveInspectionsPhotoToPhotoAlbam(photo.PhotoPath, Module.Tracker, fileName);
									}
								}
							}

							// The position counts as inspected in this session only after its save
							// and photos went through without error.
							SessionInspections.Add(CurrentPosition);
						}
					}
					else
					{
						IsError = true;
					}
				}
			}

			return IsError;
		}
		/// <summary>
		/// Warns the user null rtd before save.
		/// </summary>
		/// <returns>Task&lt;System.Boolean&gt;.</returns>
		private async Task<bool> WarnUserNullRtdBeforeSave()
		{
			var isCancelSave = true;

			// Loading is hidden so the warning dialog is visible; it is shown again only when the
			// user chooses to continue saving.
			IsLoading = false;

			var buttonDictionary = new Dictionary<DialogResponse, string>{
				{ DialogResponse.Cancel, ResourceLoader.GetString("ReturnToInspection") },
				{ DialogResponse.Continue, ResourceLoader.GetString("Continue") }
			};

			var alertDialog = await dialogManager.ShowMessageAsync(ResourceLoader.GetString("TreadDepthReportingWarning"),
				ResourceLoader.GetString("NoTreadDepth"), DialogButton.ContinueCancel, buttonDictionary);

			if (alertDialog.Response == DialogResponse.Continue)
			{
				isCancelSave = false;
				IsLoading = true;
			}

			// True means cancel the save, matching the error flag in DoSaveCommand.
			return isCancelSave;
		}
		/// <summary>
		/// Does the tire identifier field tapped.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task DoTireIdFieldTapped()
		{
			if (!TireHasBeenSelectedOrTireAlreadyMounted())
			{
				await PresentRegisterNewTireOrMountTireDialog();
			}
		}
		/// <summary>
		/// Does the modify comments.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task DoModifyComments()
		{
			var dlgResult = await dialogManager.ShowTextInputDialog(
				ResourceLoader.GetString("Notes"),
				NotesNewNoteContent,
				ResourceLoader.GetString("Save"),
				ResourceLoader.GetString("Cancel"),
				MAXIMUM_NOTE_LENGTH
				);

			if (dlgResult.Response == DialogResponse.Confirm)
			{
				NotesNewNoteContent = dlgResult.Input;
			}
		}
		/// <summary>
		/// Does the missing valve cap command.
		/// </summary>
		private void DoMissingValveCapCommand()
		{
			ValveCapCondition.ToggleIsCapPresent();
		}
		/// <summary>
		/// Does the valve cap replaced command.
		/// </summary>
		private void DoValveCapReplacedCommand()
		{
			ValveCapCondition.ToggleValveCapReplaced();
		}
		/// <summary>
		/// Does the toggle tire temperature.
		/// </summary>
		private void DoToggleTireTemperature()
		{
			InspectionTemperature = InspectionTemperature == TireTemperature.Cool ? TireTemperature.Hot : TireTemperature.Cool;
		}
		/// <summary>
		/// Updates the tire status.
		/// </summary>
		/// <param name="trackedTireStatus">The tracked tire status.</param>
		/// <returns>Task.</returns>
		private async Task UpdateTireStatus(TrackedTireStatus trackedTireStatus)
		{
			SelectedTireStatus = trackedTireStatus;

			TrackedTireInspection.TrackedTireStatusId = ((int)trackedTireStatus).ToString();

			await _trackedTireService.SaveTrackedTireAsync(TrackedTireInspection.TrackedTire);
		}
		/// <summary>
		/// Plays the probe feedback sound.
		/// </summary>
		/// <param name="resultingCondition">The resulting condition.</param>
		private void PlayProbeFeedbackSound(InspectionCondition resultingCondition)
		{
			// A missing condition plays the good sound; only at least one critical condition plays
			// the bad one.
			string sound = resultingCondition != null && resultingCondition.CriticalConditionCount > 0
				? "bluetooth-bad.wav"
				: "bluetooth-good.wav";

			_platformService.PlaySound(sound, 1);
		}
		/// <summary>
		/// Navigates to RegisterNewTire from TireSelection.
		/// </summary>
		/// <param name="tireId">The tire identifier.</param>
		/// <returns>Task.</returns>
		private async Task NavigateToRegisterNewTireFromSelectionView(string tireId)
		{
			var result = await navigationService.Navigate<RegisterTrackedTireViewModel, RegisterTrackedTireArgs, TrackedTire>(
				new RegisterTrackedTireArgs(_fleetId, SelectedVehicle.DepotId, tireId, false));
			// A null result means registration was left without creating a tire, so the selection
			// stays unchanged.
			if (result != null)
			{
				await SetSelectedTire(result);
			}
		}
		/// <summary>
		/// Shows the dirty dialog.
		/// </summary>
		/// <returns>Task&lt;Belvabex.Common.App.Core.Utilities.DialogResult&gt;.</returns>
		private async Task<DialogResult> ShowDirtyDialog()
		{
			var options = new Dictionary<DialogResponse, string>
			{
				{DialogResponse.Confirm, ResourceLoader.GetString("Confirm")},
				{DialogResponse.Cancel, ResourceLoader.GetString("Cancel")}
			};

			return await dialogManager.ShowMessageAsync(
				ResourceLoader.GetString("ConfirmCancelInspectionMessage"),
				ResourceLoader.GetString("CancelInspectionMessage"), DialogButton.ConfirmCancel, options);
		}
		/// <summary>
		/// Does the move next command.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task DoMoveNextCommand()
		{
			await ConfirmPositionNavigationWithMountingPositionCodeLookup(NextPosition);
		}
		/// <summary>
		/// Does the move previous command.
		/// </summary>
		/// <returns>Task.</returns>
		private async Task DoMovePreviousCommand()
		{
			await ConfirmPositionNavigationWithMountingPositionCodeLookup(PreviousPosition);
		}
		/// <summary>
		/// Confirms the position navigation with mounting position code lookup.
		/// </summary>
		/// <param name="mountingPositionCodeId">The mounting position code identifier.</param>
		/// <returns>Task.</returns>
		private async Task ConfirmPositionNavigationWithMountingPositionCodeLookup(string mountingPositionCodeId)
		{
			await ConfirmPositionNavigation(GetMountingPositionCodeById(mountingPositionCodeId));
		}
		/// <summary>
		/// Confirms the position navigation.
		/// </summary>
		/// <param name="mountingPositionCode">The mounting position code.</param>
		/// <returns>Task.</returns>
		private async Task ConfirmPositionNavigation(string mountingPositionCode)
		{
			// With a mounted tire the position is saved first, and a failed or cancelled save
			// keeps the user on the current position.
			if (TireWasMountedDuringTheCurrentInspection || IsMounted)
			{
				var saveError = await DoSaveCommand();
				if (!saveError)
				{
					await SelectMountingPosition(mountingPositionCode);
				}
			}
			else
			{
				// Display loading view while selecting a mounting position.
				// This is most noticeable for a vehicle with many axles.
				IsLoading = true;
				await SelectMountingPosition(mountingPositionCode);
			}
			// Loading is cleared on both paths, including after a failed save.
			IsLoading = false;
		}
		/// <summary>
		/// Gets the first mounting position code.
		/// </summary>
		/// <param name="startingSide">The starting side.</param>
		/// <param name="tyreDirection">The tyre direction.</param>
		/// <returns>System.String.</returns>
		private string GetFirstMountingPositionCode(StartingSide startingSide = StartingSide.Left, TyreDirection tyreDirection = TyreDirection.OuterFirst)
		{
			string MountingPositionCode = null;

			if (startingSide == StartingSide.Left)
			{
				if (tyreDirection == TyreDirection.OuterFirst)
				{
					// Front-right starts at the lowest-ordered outer tire of axle 1.
					MountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire == true).OrderBy(v => v.Order).FirstOrDefault()?.MountingPositionCode;
				}
				else if (tyreDirection == TyreDirection.InnerFirst)
				{
					// Left prefers the inner tires of axle 1 and falls back to the outer ones when
					// the axle has none, as on a single-tire axle.
					var returnMountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire != true).OrderBy(v => v.Order).FirstOrDefault()?.MountingPositionCode;

					if (!string.IsNullOrWhiteSpace(returnMountingPositionCode))
						MountingPositionCode = returnMountingPositionCode;
					else
						MountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire == true).OrderBy(v => v.Order).FirstOrDefault()?.MountingPositionCode;
				}
			}
			else if (startingSide == StartingSide.Right)
			{
				if (tyreDirection == TyreDirection.OuterFirst)
				{
					// Starting from the rear walks axle 1 in descending order, so the
					// highest-ordered tire is taken.
					MountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire == true).OrderByDescending(v => v.Order).FirstOrDefault()?.MountingPositionCode;
				}
				else if (tyreDirection == TyreDirection.InnerFirst)
				{
					var returnMountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire != true).OrderByDescending(v => v.Order).FirstOrDefault()?.MountingPositionCode;

					if (!string.IsNullOrWhiteSpace(returnMountingPositionCode))
						MountingPositionCode = returnMountingPositionCode;
					else
						MountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire == true).OrderByDescending(v => v.Order).FirstOrDefault()?.MountingPositionCode;
				}
			}

			// Any other side or direction, or an empty result, falls back to the front-right
			// choice; on a layout without axle 1 the result is null.
			if (string.IsNullOrWhiteSpace(MountingPositionCode))
			{
				MountingPositionCode = VehicleLayoutMountingPositions.Where(v => v.AxleNumber == 1 && v.IsOuterTire == true).OrderBy(v => v.Order).FirstOrDefault()?.MountingPositionCode;
			}

			return MountingPositionCode;
		}
		/// <summary>
		/// Gets the mounting position code by identifier.
		/// </summary>
		/// <param name="Id">The identifier.</param>
		/// <returns>System.String.</returns>
		private string GetMountingPositionCodeById(string Id)
		{
			// The lookup matches the position's displayed description, not its code; a preference
			// of 2 uses the US descriptions. No match returns null, which SelectMountingPosition
			// logs and ignores.
			if (_preferredMountingPositionDesc != (byte)MountingPositionDesc.US)
				return VehicleLayoutMountingPositions.Where(x => x.Description == Id).FirstOrDefault()?.MountingPositionCode;
			else
				return VehicleLayoutMountingPositions.Where(x => x.USDescription == Id).FirstOrDefault()?.MountingPositionCode;
		}
		/// <summary>
		/// Determines whether [is tire unknown and demount].
		/// </summary>
		/// <returns><c>true</c> if [is tire unknown and demount]; otherwise, <c>false</c>.</returns>
		private bool IsTireUnknownAndDemount()
		{
			return IsCurrentTireUnknown && IsDemount;
		}
		/// <summary>
		/// Inspections the contains tread depth value if needed.
		/// </summary>
		/// <returns><c>true</c> if no tread depth is needed or a valid one is present, <c>false</c> otherwise.</returns>
		private bool InspectionContainsTreadDepthValueIfNeeded()
		{
			if (!IsMountingPositionDirty)
			{
				// If the mounting position wasn't modified, then there is no need for the current depth
				return true;
			}

			// A modified position needs a first tread depth and no validation errors before it
			// counts as complete.
			return FitmentRTD1.HasValue && !HasErrors;
		}
		/// <summary>
		/// Configures the validation rules.
		/// </summary>
		private void ConfigureValidationRules()
		{
			// The tread depth requirement is waived while navigation is allowed.
			AddValidationRule(() => FitmentRTD1, () => IsNavigationAllowed || ValidateTreadDepth(), ResourceLoader.GetString("Message_FS_Required"));
			// The depth comparison applies only to a mounted tire, and the second rule checks the
			// second depth the same way.
			AddValidationRule(() => FitmentRTD1, () => !IsMounted || ValidateCurrentDepthAgainstPreviousRecording(Watermark_RTD1, TrackedTireInspection?.LastInspectionRtd1),
				ResourceLoader.GetString("MustBeLessThanOrEqualToPreviousInspectionValue"));
			AddValidationRule(() => FitmentRTD2, () => !IsMounted || ValidateCurrentDepthAgainstPreviousRecording(Watermark_RTD2, TrackedTireInspection?.LastInspectionRtd2),
				ResourceLoader.GetString("MustBeLessThanOrEqualToPreviousInspectionValue"));
		}
		/// <summary>
		/// Validates the current depth against previous recording.
		/// </summary>
		/// <param name="previousValue">The previous value.</param>
		/// <param name="value">The value.</param>
		/// <returns><c>true</c> if the value does not exceed the previous value, <c>false</c> otherwise.</returns>
		private bool ValidateCurrentDepthAgainstPreviousRecording(double? previousValue, double? value)
		{
			// If either value is missing the check passes; otherwise value must not exceed
			// previousValue, so 4.0 against 5.0 passes and 6.0 fails.
			if (value.HasValue && previousValue.HasValue)
			{
				return value <= previousValue;
			}

			return true;
		}
		/// <summary>
		/// Validates the tread depth.
		/// </summary>
		/// <returns><c>true</c> if the tread depth is present or not required, <c>false</c> otherwise.</returns>
		private bool ValidateTreadDepth()
		{
			// A depth is required only once a tire is selected or already mounted; an empty
			// position always passes.
			if (TireHasBeenSelectedOrTireAlreadyMounted())
			{
				return FitmentRTD1.HasValue;
			}

			return true;
		}

		/// <summary>
		/// Mounting position selected as an asynchronous operation.
		/// </summary>
		/// <param name="vehicleControlMessage">The vehicle control message.</param>
		/// <returns>Task.</returns>
		private async Task MountingPositionSelectedAsync(VehicleControlMessage vehicleControlMessage)
		{
			await ConfirmPositionNavigation(vehicleControlMessage.MountingPositionCode);
		}
		/// <summary>
		/// Sets the portrait orientation.
		/// </summary>
		public void SetPortraitOrientation()
		{
			CurrentVehicleGraphicOrientation = VehicleLayoutDisplayOrientation.Portrait;
		}
		/// <summary>
		/// Sets the landscape orientation for mounting position.
		/// </summary>
		public void SetLandscapeOrientationForMountingPosition()
		{
			var currentMP = VehicleLayoutMountingPositions.FirstOrDefault(mp => mp.MountingPositionCode == CurrentPositionCode);
			CurrentVehicleGraphicOrientation = currentMP.IsLeftAxle(VehicleLayoutMountingPositions)
				? VehicleLayoutDisplayOrientation.LandscapeLeft
				: VehicleLayoutDisplayOrientation.LandscapeRight;
		}
		/// <summary>
		/// Makes the position the current one: its neighbours, its inspection (or an empty one),
		/// the sensor pressure, the notes and temperature, its conditions and the layout colours with
		/// the position highlighted. An empty code selects nothing.
		/// </summary>
		/// <param name="mountingPosition">The mounting position code.</param>
		/// <returns>Task.</returns>
		private async Task SelectMountingPosition(string mountingPosition)
		{
			if (string.IsNullOrEmpty(mountingPosition))
			{
				return;
			}

			CurrentPositionCode = mountingPosition;
			CurrentPosition = GetMountingPositionDescriptionByCode(mountingPosition);
			BindNextPostion(mountingPosition);
			BindPreviousPosition(mountingPosition);

			var existingInspections = await _inspectionService.GetTrackedTireInspectionsByIndividualVehicleIdAsync(_individualVehicleId);

			await InitializeMountingPositionData(existingInspections);

			InspectionTemperature = GetInitialTireTemperature();
			NotesNewNoteContent = GetInitialNoteContent();

			UpdatePressureConditionForMountingPosition(mountingPosition, existingInspections);
			UpdateTreadDepthConditionsForMountingPosition(mountingPosition, existingInspections);
			UpdateValveCapConditionsForMountingPosition();

			VehicleLayoutViewModel.UpdateButtonsBackground(GetMountingPositionCodesWithSelection(existingInspections, mountingPosition));

			// A landscape layout turns to the side of the new position.
			if (CurrentVehicleGraphicOrientation != VehicleLayoutDisplayOrientation.Portrait)
			{
				SetLandscapeOrientationForMountingPosition();
			}

			IsMountingPositionDirty = false;
		}
		/// <summary>
		/// Gets the initial note content.
		/// </summary>
		/// <returns>string.</returns>
		private string GetInitialNoteContent()
		{
			return IsEditMode ? GetComment() : string.Empty;
		}
		/// <summary>
		/// Gets the initial tire temperature.
		/// </summary>
		/// <returns>TireTemperature.</returns>
		private TireTemperature GetInitialTireTemperature()
		{
			// A stored temperature of 1 means hot; everything else, and any new inspection, starts
			// cold.
			return IsEditMode && TrackedTireInspection?.TireTemperature == 1 ? TireTemperature.Hot : TireTemperature.Cool;
		}
		/// <summary>
		/// Initializes the mounting position data.
		/// </summary>
		/// <param name="existingInspections">The existing inspections.</param>
		/// <returns>Task.</returns>
		private async Task InitializeMountingPositionData(List<TrackedTireInspection> existingInspections)
		{
			// Demount and pressure state are reset first so nothing from the previous position
			// carries over.
			IsDemount = false;

			IsPressureEnabled = true;

			// A position with an existing inspection loads its tire; otherwise it is shown empty.
			if (existingInspections.Any(i => i.MountingPositionCode == CurrentPositionCode))
			{
				await LoadMountingPositionWithTire();
			}
			else
			{
				LoadEmptyMountingPosition();
			}

			// Tirematics pressure is applied after loading so it works on the freshly loaded
			// position.
			await SetSensorDataIdOnLastTrackedTireInspectionAsync();

			await this.RaisePropertyChanged(nameof(IsCurrentTireUnknown));


			ScanCommand.RaiseCanExecuteChanged();
		}
	}
}
