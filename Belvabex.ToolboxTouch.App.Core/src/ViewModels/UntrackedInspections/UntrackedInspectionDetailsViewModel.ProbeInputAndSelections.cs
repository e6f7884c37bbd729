/*
 * Handles the inspection detail screen's Bluetooth probe input and its picker selections. Tread
 * depth readings fill whichever RTD field has focus and then move focus RTD1 → RTD2 → RTD3 → RTD4
 * → RTD1. Pressure readings fill the pressure field and clear focus, and a "next" message saves
 * the inspection and may advance to the next mounting position according to the current user's
 * read and tyre direction. Suggested services are built from an enum, toggled and summarised as a
 * comma-separated string. SetDoGoBack detaches the Bluetooth handlers and copies the selected
 * services into the detail, while the damage, casing and retread selectors keep the selected id,
 * the object and the detail's foreign key in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Messages;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.ToolboxTouch.App.Core.Utilities.Constants;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Bluetooth;
using Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
	public partial class UntrackedInspectionDetailsViewModel
		: Belvabex.Common.App.Core.ViewModels.BaseViewModel, MvvmCross.ViewModels.IMvxViewModel<UntrackedInspectionDetailsArgs>
	{


		private async void OnBluetoothTreadDepthReceived(object sender, double incomingProbeValue)
		{
			try
			{
				// The onRTDFocusGet event, if it has a subscriber, is raised with null sender and
				// args before any focus flag is read.
				onRTDFocusGet?.Invoke(null, null);
				// Each branch writes the probe value through GetFormattedTreadDepth into the
				// focused RTD property and its display string, then clears the other flags and
				// focuses the next field. The number passed to PlaySound matches the field just
				// filled, 1 to 4.
				if (IsFocusedRTD1)
				{
					UntrackedInspectionDetail.RTD1 = _treadDepthFormatService.GetFormattedTreadDepth(incomingProbeValue);
					StrRTD1 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD1, _userCultureInfo);

					// Setting a property on the nested detail object does not notify bindings by
					// itself, so the change is raised on UntrackedInspectionDetail as a whole.
					RaisePropertyChanged(() => UntrackedInspectionDetail);

					IsFocusedPressure = false;
					IsFocusedRTD4 = false;
					IsFocusedRTD3 = false;
					IsFocusedRTD1 = false;

					IsFocusedRTD2 = true;
					await _platformService.PlaySound("rtd.wav", 1);
				}
				else if (IsFocusedRTD2)
				{
					UntrackedInspectionDetail.RTD2 = _treadDepthFormatService.GetFormattedTreadDepth(incomingProbeValue);
					StrRTD2 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD2, _userCultureInfo);

					RaisePropertyChanged(() => UntrackedInspectionDetail);

					IsFocusedPressure = false;
					IsFocusedRTD1 = false;
					IsFocusedRTD2 = false;
					IsFocusedRTD4 = false;

					IsFocusedRTD3 = true;
					await _platformService.PlaySound("rtd.wav", 2);
				}
				else if (IsFocusedRTD3)
				{
					UntrackedInspectionDetail.RTD3 = _treadDepthFormatService.GetFormattedTreadDepth(incomingProbeValue);
					StrRTD3 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD3, _userCultureInfo);

					RaisePropertyChanged(() => UntrackedInspectionDetail);

					IsFocusedPressure = false;
					IsFocusedRTD1 = false;
					IsFocusedRTD2 = false;
					IsFocusedRTD3 = false;

					IsFocusedRTD4 = true;
					await _platformService.PlaySound("rtd.wav", 3);
				}
				else if (IsFocusedRTD4)
				{
					UntrackedInspectionDetail.RTD4 = _treadDepthFormatService.GetFormattedTreadDepth(incomingProbeValue);
					StrRTD4 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD4, _userCultureInfo);

					RaisePropertyChanged(() => UntrackedInspectionDetail);

					IsFocusedPressure = false;
					IsFocusedRTD4 = false;
					IsFocusedRTD3 = false;
					IsFocusedRTD2 = false;

					// Focus wraps from RTD4 back to RTD1, so a fifth reading in a row overwrites
					// RTD1.
					IsFocusedRTD1 = true;
					await _platformService.PlaySound("rtd.wav", 4);
				}
				else
				{
					// With no RTD field focused, the reading goes to RTD1 and focus moves to RTD2,
					// as in the first branch. This branch leaves IsFocusedPressure as it was.
					UntrackedInspectionDetail.RTD1 = _treadDepthFormatService.GetFormattedTreadDepth(incomingProbeValue);
					StrRTD1 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD1, _userCultureInfo);

					RaisePropertyChanged(() => UntrackedInspectionDetail);

					IsFocusedRTD4 = false;
					IsFocusedRTD3 = false;
					IsFocusedRTD1 = false;

					IsFocusedRTD2 = true;
					await _platformService.PlaySound("rtd.wav", 1);
				}
			}
			catch (FormatException ex)
			{
				// Only a FormatException from formatting is handled: it is logged and the user is
				// shown the localized "IncorrectReading" message.
				analyticsService.TrackError(ex);
				await UserDialogs.ShowMessageAsync(this["IncorrectReading"]);
			}
		}

		private async void OnBluetoothPressureReceived(object sender, double incomingProbeValue)
		{
			try
			{
				// Pressure is stored as received, without the rounding step that tread depth
				// values go through.
				UntrackedInspectionDetail.Pressure = incomingProbeValue;
				StrPressure = _pressureFormatService.ToFormattedString(UntrackedInspectionDetail.Pressure, _userCultureInfo);

				RaisePropertyChanged(() => UntrackedInspectionDetail);
				// ResetRTDFocus runs and pressure focus is cleared. If no RTD flag remains set
				// afterwards, the next tread depth reading lands in RTD1 through the fallback
				// branch.
				ResetRTDFocus();
				IsFocusedPressure = false;
				await _platformService.PlaySound("pressure.wav", 1);
			}
			catch (FormatException ex)
			{
				analyticsService.TrackError(ex);
				await UserDialogs.ShowMessageAsync(this["IncorrectReading"]);
			}
		}

		private void OnBluetoothNextMessageReceived(object sender, EventArgs e)
		{
			ResetRTDFocus();
			// MoveNextMountingPosition is marshalled to the main thread because it changes
			// view-bound state.
			InvokeOnMainThread(MoveNextMountingPosition);
		}

		public async void MoveNextMountingPosition()
		{
			string NextMountingPosition = string.Empty;
			// The current inspection is saved first. Advancing happens only when exactly one
			// position is selected and AddInspectionOnly returned false.
			var isInspectionAdded = await AddInspectionOnly();


			if (_selectedMountingPositions != null && _selectedMountingPositions.Count == 1 && !isInspectionAdded)
			{
				var user = _accountService.CurrentUser;

				var MountingPosition = VehicleLayoutMountingPositions.FirstOrDefault(x => x.MountingPositionCode == _selectedMountingPositions[0]);

				if (MountingPosition != null)
				{
					// The next position code depends on two user settings. For example,
					// ReadDirection 1 with TyreDirection 0 picks
					// NextMountingPositionCodeClockwiseInner. Any other value of either setting
					// leaves the code empty, and nothing moves.
					if (user.ReadDirection == 1) //clockwise
					{
						if (user.TyreDirection == 0) //inner
						{
							NextMountingPosition = MountingPosition.NextMountingPositionCodeClockwiseInner;
						}
						else if (user.TyreDirection == 1) //outer
						{
							NextMountingPosition = MountingPosition.NextMountingPositionCodeClockwiseOuter;
						}
					}
					else if (user.ReadDirection == 0) //anti clockwise
					{
						if (user.TyreDirection == 0) //inner
						{
							NextMountingPosition = MountingPosition.NextMountingPositionCodeAntiClockwiseInner;
						}
						else if (user.TyreDirection == 1) //outer
						{
							NextMountingPosition = MountingPosition.NextMountingPositionCodeAntiClockwiseOuter;
						}
					}
				}

				// The next position is selected by sending a VehicleControlMessage to
				// MountingPositionSelectedAsync. That call is not awaited.
				if (NextMountingPosition != string.Empty && NextMountingPosition != null)
				{
					var vehicleLayoutMessage = new VehicleControlMessage(this, NextMountingPosition);
					MountingPositionSelectedAsync(vehicleLayoutMessage);
				}
			}
		}

		/// <summary>
		/// Joins the names of the selected services with commas, so selected "A" and "C" give
		/// "A,C". A null or empty collection, or one with nothing selected, gives an empty string.
		/// </summary>
		private string GetSelectedSuggestedServices(IReadOnlyCollection<SuggestedService> suggestedServices)
		{
			string selectedSuggestedService = string.Empty;

			if (suggestedServices != null && suggestedServices.Any())
			{
				selectedSuggestedService = String.Join(",", suggestedServices.Where(x => x.IsSelected).Select(x => x.Name));
			}

			return selectedSuggestedService;
		}

		private void SetSelectedSuggestedServices()
		{
			SelectedSuggestedServices = GetSelectedSuggestedServices(SuggestedServiceList);
		}

		private void SetSelectedSuggestedServices(int itemNo)
		{
			// Marks the service with a matching Id as selected. Unknown ids are ignored, and
			// nothing is ever deselected here.
			var item = SuggestedServiceList.FirstOrDefault(s => s.Id == itemNo);

			if (item != null)
			{
				item.IsSelected = true;
			}
		}

		private void ConvertSuggestedServicefromEnumToList()
		{
			try
			{
				// Every SuggestedServices enum value becomes an item whose Id is the value cast to
				// byte and whose Name is the localized text keyed by the enum name. The list is
				// sorted by that localized name.
				SuggestedServices = EnumHelper.GetEnumArrayNoOrder<SuggestedServices>();

				SuggestedServiceList = SuggestedServices.Select(x => new SuggestedService((byte)x, this[x.ToString()])).OrderBy(x => x.Name).ToList();
			}
			catch (Exception e)
			{
				// Any failure is logged and swallowed, which leaves SuggestedServiceList as it was
				// before.
				analyticsService.TrackError(e);
			}
		}

		private void UpdateSuggestedServices(List<UntrackedInspectionDetailSuggestedServices> suggestedServices)
		{
			// Order matters here: clearing first stops selections from a previously shown detail
			// from surviving. The summary string is recomputed only after the saved services have
			// been marked.
			ResetSuggestedServices();
			if (suggestedServices != null && suggestedServices.Any())
			{
				suggestedServices.ForEach(s => SetSelectedSuggestedServices((int)s.SuggestedService));
			}

			SetSelectedSuggestedServices();
		}

		private void ResetSuggestedServices()
		{
			// Unlike ResetSelectedSuggestedServices, this returns quietly when the list has not
			// been built yet.
			var suggestedServices = SuggestedServiceList;
			if (suggestedServices == null)
			{
				return;
			}

			suggestedServices.ToList().ForEach(x => { x.IsSelected = false; });
		}

		private void SetDoGoBack()
		{
			UnsubscribeMessages();

			// Detaching the handlers keeps later probe readings from writing into this view model
			// after it is left.
			BluetoothConnectionViewModel.UnsubscribeFromAllBluetoothEvents();

			BluetoothConnectionViewModel.PressureReceived -= OnBluetoothPressureReceived;
			BluetoothConnectionViewModel.TreadDepthReceived -= OnBluetoothTreadDepthReceived;
			BluetoothConnectionViewModel.NextMessageReceived -= OnBluetoothNextMessageReceived;

			if (CurrentPosition != null)
			{
				// The current position is written back to the detail as its mounting position code
				// before the services are rebuilt.
				UntrackedInspectionDetail.MountingPositionCode = GetMountingPositionCodeById(CurrentPosition);
			}

			UntrackedInspectionDetailSuggestedServices suggestedServiceTemp = new UntrackedInspectionDetailSuggestedServices();

			if (UntrackedInspectionDetail.SuggestedServices != null)
			{
				UntrackedInspectionDetail.SuggestedServices.Clear();
			}

			List<UntrackedInspectionDetailSuggestedServices> InspectionDetailSuggestedServicesToAdd = new List<UntrackedInspectionDetailSuggestedServices>();

			// The detail's service list is rebuilt from scratch, holding one record per selected
			// item and stamped with the current user's name.
			foreach (var item in SuggestedServiceList)
			{

				if (item.IsSelected)
				{
					suggestedServiceTemp = new UntrackedInspectionDetailSuggestedServices();
					suggestedServiceTemp.UntrackedVehicleInspectionDetailId = UntrackedInspectionDetail.Id;
					suggestedServiceTemp.SuggestedService = item.Id;
					suggestedServiceTemp.CreatedBy = _accountService.CurrentUser.UserName;
					suggestedServiceTemp.LastUpdatedBy = _accountService.CurrentUser.UserName;
					suggestedServiceTemp.CreatedDateTime = DateTime.Now;
					suggestedServiceTemp.LastUpdatedDateTime = UntrackedInspection.CreatedDateTime;
					InspectionDetailSuggestedServicesToAdd.Add(suggestedServiceTemp);
				}
			}
			// The new list replaces the old one, so SuggestedServices is non-null afterwards even
			// when it started null or nothing is selected.
			UntrackedInspectionDetail.SuggestedServices = InspectionDetailSuggestedServicesToAdd;
		}

		/// <summary>
		/// Select Damage Name value from Damages list by Id
		/// </summary>
		/// <param name="damageId"></param>
		public void SelectDamageValueByDamageId(int? damageId)
		{
			// A null id, an id not found in Damages, or a match whose Id is 0 all clear the
			// selection and set the detail's DamageId to null. SelectedDamageId 0 means no damage
			// is selected.
			if (damageId != null)
			{
				var damage = Damages
				   .Where(x => x.Id == damageId)
				   .FirstOrDefault();

				// If any record matched then return selected value to show into picker control.
				if (damage != null && damage.Id != 0)
				{
					SelectedDamageId = damage.Id;
					SelectedDamageName = damage;
					SelectedDamageDisplayName = SelectedDamageName.DisplayName;

					if (UntrackedInspectionDetail != null)
						UntrackedInspectionDetail.DamageId = damage.Id;
				}
				else
				{
					SelectedDamageId = 0;
					SelectedDamageName = null;
					SelectedDamageDisplayName = null;

					if (UntrackedInspectionDetail != null)
						UntrackedInspectionDetail.DamageId = null;
				}
			}
			else
			{
				SelectedDamageId = 0;
				SelectedDamageName = null;
				SelectedDamageDisplayName = null;
				if (UntrackedInspectionDetail != null)
					UntrackedInspectionDetail.DamageId = null;
			}
		}

		public void SelectCasingValueById(int? fleetNewTireId)
		{
			// A null or 0 id counts as removing the casing, and CurrentPositionCode is then
			// recorded in _untrackedInspectionRemovedCasingDict with -1. A non-zero id first drops
			// any such record, even if the id is then not found.
			if (fleetNewTireId != null && fleetNewTireId != 0)
			{
				if (_untrackedInspectionRemovedCasingDict.ContainsKey(CurrentPositionCode))
				{
					_untrackedInspectionRemovedCasingDict.Remove(CurrentPositionCode);
				}

				var fleetNewTire = FleetNewTires
				   .Where(x => x.Id == fleetNewTireId)
				   .FirstOrDefault();

				// If any record matched then return selected value to show into picker control.
				if (fleetNewTire != null && fleetNewTire.Id != 0)
				{
					// The matched branch leaves SelectedCasingProductName unchanged.
					SelectedCasingId = fleetNewTire.Id;
					SelectedCasing = fleetNewTire;

					if (UntrackedInspectionDetail != null)
						UntrackedInspectionDetail.FleetNewTireId = fleetNewTire.Id;
				}
				else
				{
					SelectedCasingId = 0;
					SelectedCasing = null;
					SelectedCasingProductName = null;

					if (UntrackedInspectionDetail != null)
						UntrackedInspectionDetail.FleetNewTireId = null;
				}
			}
			else
			{
				if (!_untrackedInspectionRemovedCasingDict.ContainsKey(CurrentPositionCode))
				{
					_untrackedInspectionRemovedCasingDict.Add(CurrentPositionCode, -1);
				}

				SelectedCasingId = 0;
				SelectedCasing = null;
				SelectedCasingProductName = null;
				if (UntrackedInspectionDetail != null)
					UntrackedInspectionDetail.FleetNewTireId = null;
			}
		}

		public void ResetSelectedSuggestedServices()
		{
			// Clears every selection flag but leaves the SelectedSuggestedServices summary string
			// as it was.
			foreach (var item in SuggestedServiceList)
			{
				item.IsSelected = false;
			}
		}

		/// <summary>
		/// Select Retread value from FleetRetread list by Id
		/// </summary>
		/// <param name="fleetRetreadId"></param>
		public void SelectRetreadValueById(int? fleetRetreadId)
		{
			// Works like the damage selector: a null id, a missing id or a match with Id 0 clears
			// SelectedRetread and the detail's FleetRetreadId.
			if (fleetRetreadId != null)
			{
				var fleetRetread = FleetRetreads
				   .Where(x => x.Id == fleetRetreadId)
				   .FirstOrDefault();

				// If any record matched then return selected value to show into picker control.
				if (fleetRetread != null && fleetRetread.Id != 0)
				{
					SelectedRetreadId = fleetRetread.Id;
					SelectedRetread = fleetRetread;

					if (UntrackedInspectionDetail != null)
						UntrackedInspectionDetail.FleetRetreadId = fleetRetread.Id;
				}
				else
				{
					SelectedRetreadId = 0;
					SelectedRetread = null;
					SelectedRetreadProductName = null;

					if (UntrackedInspectionDetail != null)
						UntrackedInspectionDetail.FleetRetreadId = null;
				}
			}
			else
			{
				SelectedRetreadId = 0;
				SelectedRetread = null;
				SelectedRetreadProductName = null;

				if (UntrackedInspectionDetail != null)
					UntrackedInspectionDetail.FleetRetreadId = null;
			}
		}

		/// <summary>
		/// Trigger when damage name control value changed
		/// </summary>
		/// <param name="parameter"></param>
		public void DamageSelectedIndexChange(object parameter)
		{
			// Null parameters and ids of 0 or less are ignored. A parameter that is not a Damage
			// makes the cast throw.
			if (parameter != null)
			{
				var damage = (Damage)parameter;
				if (damage != null && damage.Id > 0)
				{
					SelectDamageValueByDamageId(damage.Id);
				}
			}
		}

		private async Task AddInspectionCommand()
		{
			// The inspection is added with reload before the product names are cleared and the
			// detail panel is hidden.
			await Add(IsReload: true);

			SelectedCasingProductName = string.Empty;
			SelectedRetreadProductName = string.Empty;

			await RaisePropertyChanged(() => FleetNewTires);

			IsShowInspectionDetails = false;

			// Colours and status are reset only when the selection list exists but is empty. A
			// null list skips this step.
			if (_selectedMountingPositions != null && !_selectedMountingPositions.Any())
			{
				ResetMountionPostionsColor();
				SetInspectionStatusColors(UntrackedInspection, null);
				IsShowInspectionDetailsEdit = false;
			}
		}
	}
}
