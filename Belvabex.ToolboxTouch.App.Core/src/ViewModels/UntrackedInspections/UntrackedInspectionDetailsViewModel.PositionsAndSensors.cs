/*
 * Keeps the inspection's tyre-position, layout and sensor state in step with the user and the
 * connected hardware. Mounting position codes are turned into display descriptions through
 * VehicleLayoutMountingPositions, using the US or the default description as the user prefers. The
 * next and previous positions follow the user's read and tyre direction settings. Sensor readings,
 * from a BLE message or an LDL dongle read, are merged into SensorDatas before any pressure is
 * taken from them. The pressure is then written to UntrackedInspectionDetail through
 * SetPressureFromTireMatricsDongle, which also sets PressureLock. RFID and tire-registration
 * messages reload the sorted product lists and then select the scanned or newly saved product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvabex.Common.App.Core;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.Common.App.Core.ViewModels.Selection.Models;
using Belvabex.ToolboxTouch.App.Core.Helper;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.App.Core.Services;
using Belvabex.ToolboxTouch.App.Core.ViewModels.Tirematics;
using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Exceptions;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services.Formatting;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Xamarin.Essentials;
using static Belvabex.ToolboxTouch.Domain.Helpers.ApplicationHelper;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.UntrackedInspections
{
    public partial class UntrackedInspectionDetailsViewModel : Belvabex.Common.App.Core.ViewModels.BaseViewModel, IMvxViewModel<Belvabex.ToolboxTouch.App.Core.ViewModels.NavigationArgs.UntrackedInspection.UntrackedInspectionDetailsArgs>, IMvxViewModel
	{
		/// <summary>
		/// The argument is the name of the string property to refresh, and the matching RTD value
		/// is formatted in the user's culture; any other name does nothing.
		/// </summary>
		public void FormatRTDValues(string rtdPos)
		{
			switch (rtdPos)
			{
			case "StrRTD1":
				StrRTD1 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD1, UserCultureInfo);
				break;
			case "StrRTD2":
				StrRTD2 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD2, UserCultureInfo);
				break;
			case "StrRTD3":
				StrRTD3 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD3, UserCultureInfo);
				break;
			case "StrRTD4":
				StrRTD4 = _treadDepthFormatService.ToFormattedString(UntrackedInspectionDetail.RTD4, UserCultureInfo);
				break;
			}
		}

		public void FormatPressureValue()
		{
			StrPressure = _pressureFormatService.ToFormattedString(UntrackedInspectionDetail.Pressure, UserCultureInfo);
		}

		/// <summary>
		/// Returns the display description of a position, not an Id: the US description when the US
		/// preference is set, else the default one. It returns null when no layout position has the
		/// code.
		/// </summary>
		private string GetMountingPositionIdByCode(string mountingPositionCode)
		{
			if (_preferredMountingPositionDesc.HasValue && _preferredMountingPositionDesc == (byte)MountingPositionDesc.US)
			{
				return VehicleLayoutMountingPositions.FirstOrDefault((VehicleLayoutMountingPosition x) => x.MountingPositionCode == mountingPositionCode)?.USDescription;
			}
			return VehicleLayoutMountingPositions.FirstOrDefault((VehicleLayoutMountingPosition x) => x.MountingPositionCode == mountingPositionCode)?.Description;
		}

		/// <summary>
		/// Reverse of GetMountingPositionIdByCode: it matches on whichever description the
		/// preference selects and returns that position's code, or null.
		/// </summary>
		private string GetMountingPositionCodeById(string Id)
		{
			if (_preferredMountingPositionDesc.HasValue && _preferredMountingPositionDesc == (byte)MountingPositionDesc.US)
			{
				return VehicleLayoutMountingPositions.FirstOrDefault((VehicleLayoutMountingPosition x) => x.USDescription == Id)?.MountingPositionCode;
			}
			return VehicleLayoutMountingPositions.FirstOrDefault((VehicleLayoutMountingPosition x) => x.Description == Id)?.MountingPositionCode;
		}

		private async Task SetupVehicleLayout(int vehicleLayoutId)
		{
			// Only the large layout gets the spare-tracking flag; the small layout is redrawn with
			// the id alone and then set to landscape-left with small text.
			await LargeVehicleLayoutViewModel.RedrawLayoutAsync(vehicleLayoutId, IsVehicleAllowSpareTracking);
			await SmallVehicleLayoutViewModel.RedrawLayoutAsync(vehicleLayoutId);
			SmallVehicleLayoutViewModel.LayoutDisplayOrientation = VehicleLayoutDisplayOrientation.LandscapeLeft;
			SmallVehicleLayoutViewModel.TextSize = VehicleLayoutButtonTextSize.Small;
			Common.App.Core.Models.VehicleLayoutControlColorScheme colors = new Common.App.Core.Models.VehicleLayoutControlColorScheme
			{
				DefaultTextColor = "#808080",
				DefaultBorderColor = "#808080",
				DefaultBackGroundColor = "#FFFFFF",
				FocusedBackGroundColor = "#64A3D3",
				FocusedBorderColor = "#64A3D3",
				FocusedTextColor = "#FFFFFF",
				ConditionTextColor = "#FFFFFF",
				CompleteInspectionColor = "#00801A",
				WarningConditionBackgroundColor = "#FF8B03",
				CriticalConditionBackgroundColor = "#CF3135",
				SpareTireBackgroundColor = "#000000"
			};
			// Both layouts get the same color scheme after both redraws are done, and
			// OnVehicleLayoutLoaded is raised last with a null sender.
			LargeVehicleLayoutViewModel.SetDefaults(colors);
			SmallVehicleLayoutViewModel.SetDefaults(colors);
			this.OnVehicleLayoutLoaded?.Invoke(null, EventArgs.Empty);
		}

		/// <summary>
		/// Each pair is handed unchanged to both the large and the small layout, so the two always
		/// show the same colors.
		/// </summary>
		private void UpdateMountingPositionsColor(List<KeyValuePair<string, string>> mountingPositionCodes)
		{
			LargeVehicleLayoutViewModel.UpdateButtonsBackground(mountingPositionCodes);
			SmallVehicleLayoutViewModel.UpdateButtonsBackground(mountingPositionCodes);
		}

		private void ResetMountionPostionsColor()
		{
			LargeVehicleLayoutViewModel.ResetToDefaultBackgroundColors();
			SmallVehicleLayoutViewModel.ResetToDefaultBackgroundColors();
		}

		/// <summary>
		/// Picks the next position from four links on the layout position. ReadDirection 1 means
		/// clockwise and 0 anticlockwise; TyreDirection 0 means inner and 1 outer. For example,
		/// ReadDirection 1 with TyreDirection 0 uses NextMountingPositionCodeClockwiseInner.
		/// </summary>
		public void BindNextPostion(string mountingPositionCode)
		{
			if (!string.IsNullOrEmpty(mountingPositionCode))
			{
				string currentMountingPositionCode = string.Empty;
				try
				{
					User user = _accountService.CurrentUser;
					VehicleLayoutMountingPosition vehicleLayoutMountingPosition = VehicleLayoutMountingPositions.FirstOrDefault((VehicleLayoutMountingPosition x) => x.MountingPositionCode == mountingPositionCode);
					if (vehicleLayoutMountingPosition != null)
					{
						if (user.ReadDirection == 1)
						{
							if (user.TyreDirection == 0)
							{
								currentMountingPositionCode = vehicleLayoutMountingPosition.NextMountingPositionCodeClockwiseInner;
							}
							else if (user.TyreDirection == 1)
							{
								currentMountingPositionCode = vehicleLayoutMountingPosition.NextMountingPositionCodeClockwiseOuter;
							}
						}
						else if (user.ReadDirection == 0)
						{
							if (user.TyreDirection == 0)
							{
								currentMountingPositionCode = vehicleLayoutMountingPosition.NextMountingPositionCodeAntiClockwiseInner;
							}
							else if (user.TyreDirection == 1)
							{
								currentMountingPositionCode = vehicleLayoutMountingPosition.NextMountingPositionCodeAntiClockwiseOuter;
							}
						}
					}
				}
				catch (Exception ex)
				{
					analyticsService.TrackError(ex);
				}
				// An unknown code, an unmatched direction value or an empty link leaves
				// NextPosition unchanged and raises no event.
				if (!string.IsNullOrEmpty(currentMountingPositionCode))
				{
					NextPosition = GetMountingPositionIdByCode(currentMountingPositionCode);
					this.onPrevLastPosUpdated?.Invoke(null, null);
				}
			}
		}

		/// <summary>
		/// Mirrors BindNextPostion with the Prev links and the same direction mapping. There is no
		/// try/catch here, so exceptions reach the caller, and the event fires only when a previous
		/// code is found.
		/// </summary>
		public void BindPreviousPosition(string mountingPositionCode)
		{
			if (!string.IsNullOrEmpty(mountingPositionCode))
			{
				string currentMountingPositionCode = string.Empty;
				User user = _accountService.CurrentUser;
				VehicleLayoutMountingPosition vehicleLayoutMountingPosition = VehicleLayoutMountingPositions.FirstOrDefault((VehicleLayoutMountingPosition x) => x.MountingPositionCode == mountingPositionCode);
				if (vehicleLayoutMountingPosition != null)
				{
					if (user.ReadDirection == 1)
					{
						if (user.TyreDirection == 0)
						{
							currentMountingPositionCode = vehicleLayoutMountingPosition.PrevMountingPositionCodeClockwiseInner;
						}
						else if (user.TyreDirection == 1)
						{
							currentMountingPositionCode = vehicleLayoutMountingPosition.PrevMountingPositionCodeClockwiseOuter;
						}
					}
					else if (user.ReadDirection == 0)
					{
						if (user.TyreDirection == 0)
						{
							currentMountingPositionCode = vehicleLayoutMountingPosition.PrevMountingPositionCodeAntiClockwiseInner;
						}
						else if (user.TyreDirection == 1)
						{
							currentMountingPositionCode = vehicleLayoutMountingPosition.PrevMountingPositionCodeAntiClockwiseOuter;
						}
					}
					if (!string.IsNullOrEmpty(currentMountingPositionCode))
					{
						PreviousPosition = GetMountingPositionIdByCode(currentMountingPositionCode);
						this.onPrevLastPosUpdated?.Invoke(null, null);
					}
				}
			}
		}

		/// <summary>
		/// Being async void, callers cannot await the connection or see its exceptions.
		/// </summary>
		public async void ConnectLdlDongle()
		{
			await LdlDongleConnectionViewModel.ConnectToLdlDongleAsync();
		}

		/// <summary>
		/// Turning multiple selection off sets isSave to true. Turning it on first removes the
		/// detail already recorded for the current position (only the first match) and sets isSave
		/// to false.
		/// </summary>
		private void ToggleMultipleSelection()
		{
			if (IsMultiplePosition)
			{
				IsMultiplePosition = false;
				isSave = true;
				return;
			}
			if (UntrackedInspection.Details != null && UntrackedInspection.Details.Count > 0)
			{
				UntrackedInspectionDetail inspectiondetail = (from a in UntrackedInspection.Details
				where a.MountingPositionCode == CurrentPositionCode
				select a).FirstOrDefault();
				if (inspectiondetail != null)
				{
					UntrackedInspection.Details.Remove(inspectiondetail);
				}
			}
			IsMultiplePosition = true;
			isSave = false;
		}

		private void InitializeTirematicsSensorGeneralViewModel()
		{
			TirematicsSensorGeneralViewModel = new TirematicsSensorGeneralViewModel(tirematicsService, _vehicleService, _accountService, dialogManager, base.ResourceLoader, selectableObjectFactory);
		}

		private async Task HandleSensorSelection(string selectedSensorId)
		{
			// The old SelectedSensorDataId is passed before it is overwritten.
			// Vehicle.DepotId.Value throws if the vehicle has no depot.
			bool isHandled = await TirematicsSensorGeneralViewModel.HandleTirematicsSensorSelection(selectedSensorId, SelectedSensorDataId, CurrentPositionCode, Vehicle.Id, SelectedFleetId, Vehicle.DepotId.Value);
			if (isHandled)
			{
				// This must run before SelectedSensorDataId changes, because it uses the old id to
				// clear that sensor's vehicle and position text.
				UpdateVehicleInfoForSensorData(selectedSensorId, SelectedSensorDataId, CurrentPositionCode);
				SelectedSensorDataId = selectedSensorId;
				UpdateSensorEnabled();
			}
		}

		private async Task GetSensorId(string position)
		{
			// SelectedSensorDataId becomes null when the position has no active sensor.
			Domain.Model.TirematicsSensor tirematicsSensor = await tirematicsService.GetActiveTirematicsSensor(UntrackedInspection.IndividualVehicleId, position);
			SelectedSensorDataId = tirematicsSensor?.SensorId;
		}

		private void UpdateSensorEnabled()
		{
			// Manual sensor selection stays enabled only while the position has no sensor
			// assigned.
			IsSensorEnabled = string.IsNullOrEmpty(SelectedSensorDataId);
		}

		/// <summary>
		/// Keeps the sensor list labels in step with a reassignment. The entry for the position's
		/// previous sensor is cleared, and the newly chosen one gets the vehicle number and "MP "
		/// followed by the position description. Ids match case-insensitively, and ids that are
		/// missing from the list are skipped.
		/// </summary>
		private void UpdateVehicleInfoForSensorData(string selectedSensorId, string selectedPositionSensorId, string selectedMountingPositionCode)
		{
			if (SensorDatas == null || !SensorDatas.Any())
			{
				return;
			}
			if (!string.IsNullOrWhiteSpace(selectedPositionSensorId))
			{
				SensorData oldSensorData = (from s in SensorDatas
				where s.SensorId?.Equals(selectedPositionSensorId, StringComparison.InvariantCultureIgnoreCase) == true
				select s).FirstOrDefault();
				if (oldSensorData != null)
				{
					oldSensorData.VehicleNumber = string.Empty;
					oldSensorData.MountingPosition = string.Empty;
					oldSensorData.SecondaryValue = string.Empty;
				}
			}
			if (!string.IsNullOrWhiteSpace(selectedSensorId))
			{
				SensorData newSensorData = (from s in SensorDatas
				where s.SensorId?.Equals(selectedSensorId, StringComparison.InvariantCultureIgnoreCase) == true
				select s).FirstOrDefault();
				if (newSensorData != null)
				{
					newSensorData.VehicleNumber = Vehicle.Number;
					newSensorData.MountingPosition = "MP " + GetMountingPositionIdByCode(selectedMountingPositionCode);
					newSensorData.SecondaryValue = string.Empty;
				}
			}
		}

		public async Task SetSensorDataSource(SensorData value)
		{
			// The list is created on first use, so the first reading always counts as a new
			// sensor.
			if (SensorDatas == null)
			{
				SensorDatas = new List<SensorData>();
			}
			var (vehicleNumber, mountingPositionCode) = await TirematicsSensorGeneralViewModel.GetSensorMappedVehiclePositionInfo(value.SensorId);
			// The mapping text is only overwritten when the sensor is mapped to a position;
			// otherwise the incoming values are kept.
			if (!string.IsNullOrEmpty(mountingPositionCode))
			{
				value.MountingPosition = "MP " + GetMountingPositionIdByCode(mountingPositionCode);
				value.VehicleNumber = vehicleNumber;
			}
			// Matching here uses plain ==, so it is case-sensitive. Only a new sensor with a
			// non-empty id is added and announced through the messenger for search.
			if (SensorDatas.FirstOrDefault((SensorData a) => a.SensorId == value.SensorId) == null && !string.IsNullOrEmpty(value.SensorId))
			{
				SensorDatas.Add(value);
				ISelectable s = TirematicsSensorGeneralViewModel.GetSensorForSearch(value);
				_messenger.Publish(new TirematicsSensorMessage<ISelectable>(s));
			}
			else
			{
				// A sensor already in the list is replaced in place, so its position in the list
				// does not change.
				SensorDatas[SensorDatas.IndexOf(SensorDatas.FirstOrDefault((SensorData s) => s.SensorId == value.SensorId))] = value;
			}
		}

		private async Task ShowConditions()
		{
			// Every damage becomes a selectable, and the one with Id 169, if present, is moved to
			// the top of the list.
			List<ISelectable> selectedDamages = Damages.Select((Damage d) => selectableObjectFactory.Build(d)).ToList();
			ISelectable screwSelectable = selectedDamages.FirstOrDefault((ISelectable s) => s.Id == 169);
			if (screwSelectable != null)
			{
				selectedDamages.Remove(screwSelectable);
				selectedDamages.Insert(0, screwSelectable);
			}
			// The current SelectedDamageName is preselected by Id, and the current position is
			// passed to the selection page.
			BaseSelectionArgs args = BaseSelectionArgs.Create(selectedDamages, selectedDamages.FirstOrDefault((ISelectable d) => d.Id == SelectedDamageName?.Id), base.ResourceLoader.GetString("Conditions"), CurrentPosition);
			BaseSelectionResult selection = await navigationService.Navigate<BaseSelectionViewModel, BaseSelectionArgs, BaseSelectionResult>(args);
			// If nothing was chosen, a null id is passed on.
			SelectDamageValueByDamageId(selection.SelectedItem?.Id);
		}

		private async Task ReadPressureValueFromLdl()
		{
			// The refresh button is checked again after the ring changes, both here and at the
			// end, so it stays hidden while a read runs.
			IsShowPressureProgressRing = true;
			CheckToShowPressureRefreshButton();
			// It reads only with a connected dongle and an assigned sensor. Unlike the BLE path,
			// an existing PressureLock does not stop the overwrite here.
			if (LdlDongleConnectionViewModel.IsConnected && !string.IsNullOrEmpty(SelectedSensorDataId))
			{
				SensorData sensorData = await LdlDongleConnectionViewModel.GetSigfoxSensorDetailAsync(SelectedSensorDataId);
				if (sensorData != null)
				{
					UntrackedInspectionDetail.PressureLock = true;
					SetPressureFromTireMatricsDongle(sensorData.Pressure);
				}
			}
			IsShowPressureProgressRing = false;
			CheckToShowPressureRefreshButton();
		}

		private void CheckToShowPressureRefreshButton()
		{
			// The refresh button state is updated only on Android. Elsewhere
			// IsShowPressureRefresh keeps its prior value.
			if (ApplicationHelper.SelectedPlatform == ApplicationHelper.ApplicationPlatform.Android)
			{
				// The button shows only when the dongle is connected, no read is running, no
				// pressure has been entered yet and a sensor is assigned.
				IsShowPressureRefresh = LdlDongleConnectionViewModel.IsConnected && !IsShowPressureProgressRing && string.IsNullOrEmpty(StrPressure) && !string.IsNullOrEmpty(SelectedSensorDataId);
			}
		}

		private void BluetoothLEMessageReceivedHandler(BluetoothLEMessageReceived obj)
		{
			// The returned Task is not awaited, so the handler returns before the reading is
			// processed.
			HandleTirematicsSensorPressureReading(obj.sensorData);
		}

		public async Task HandleTirematicsSensorPressureReading(SensorData sensorData)
		{
			// Every reading updates the sensor list, even when it is for another sensor or the
			// pressure is locked.
			await SetSensorDataSource(sensorData);
			// Only the first reading for the selected sensor is applied. Setting PressureLock
			// stops later readings from overwriting it, and the id match is case-sensitive.
			if (UntrackedInspectionDetail != null && SelectedSensorDataId == sensorData.SensorId && !UntrackedInspectionDetail.PressureLock)
			{
				UntrackedInspectionDetail.PressureLock = true;
				SetPressureFromTireMatricsDongle(sensorData.Pressure);
				this.onPressureLockUpdated?.Invoke(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Both fields may be set from one message. The product is selected first and awaited, then
		/// the serial number is copied.
		/// </summary>
		private async void RFIDSelectedAsync(RFIDMessage obj)
		{
			if (obj.FleetNewTireId.HasValue)
			{
				int fleetNewTireId = obj.FleetNewTireId.Value;
				await SelectFleetNewTire(fleetNewTireId);
			}
			if (!string.IsNullOrEmpty(obj.TireId))
			{
				UntrackedInspectionDetail.SerialNumber = obj.TireId;
			}
		}

		public async Task SelectFleetNewTire(int fleetNewTireId)
		{
			FleetNewTire fleetNewTire = await _fleetService.GetFleetNewTireByIdAsync(fleetNewTireId);
			// An id of 0 or a tire that is not found shows the "NoProduct" message. Otherwise the
			// sorted product list is reloaded before SelectCasingValueById runs.
			if (fleetNewTireId != 0 && fleetNewTire != null)
			{
				List<FleetNewTire> fleetNewTires = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(SelectedFleetId);
				FleetNewTires = fleetNewTires.OrderBy((FleetNewTire x) => x.ProductName).ToList();
				SelectCasingValueById(fleetNewTire.Id);
			}
			else
			{
				await UserDialogs.ShowMessageAsync(base.ResourceLoader.GetString("NoProduct"));
			}
		}

		private async void RegisterNewTireHandler(RegisterTireMessage obj)
		{
			// It acts only on save and with a non-zero last selected fleet. Both product lists are
			// reloaded sorted by product name before the saved item is selected.
			if (obj.OnSave && NavigationHelper.LastSelectedFleetId != 0)
			{
				List<FleetNewTire> listFleetNewTire = await _fleetService.GetFleetNewTiresWithoutUnknownCasingAsync(NavigationHelper.LastSelectedFleetId);
				listFleetNewTire = listFleetNewTire.OrderBy((FleetNewTire x) => x.ProductName).ToList();
				FleetNewTires = listFleetNewTire;
				List<FleetRetread> listFleetRetread = await _fleetService.GetFleetRetreadsAsync(NavigationHelper.LastSelectedFleetId);
				listFleetRetread = listFleetRetread.OrderBy((FleetRetread x) => x.ProductName).ToList();
				FleetRetreads = listFleetRetread;
				// The match is on the exact runtime type, so a subclass of either sender selects
				// nothing.
				if (obj.Sender.GetType() == typeof(RegisterNewTirePageViewModel))
				{
					RegisterNewTirePageViewModel registerNewTirePageViewModel = (RegisterNewTirePageViewModel)obj.Sender;
					SelectCasingValueById(registerNewTirePageViewModel.FleetNewTire.Id);
				}
				else if (obj.Sender.GetType() == typeof(RegisterRetreadPageViewModel))
				{
					RegisterRetreadPageViewModel registerNewRetreadPageViewModel = (RegisterRetreadPageViewModel)obj.Sender;
					SelectRetreadValueById(registerNewRetreadPageViewModel.FleetRetread.Id);
				}
			}
		}

		/// <summary>
		/// Both methods are plain pass-throughs to the format services, for the user's tread depth
		/// and pressure preferences.
		/// </summary>
		public double? ComputeTreadDepth(double treadDepth)
		{
			return _treadDepthFormatService.GetFormattedTreadDepth(treadDepth);
		}

		public double? ComputePressure(double pressure)
		{
			return _pressureFormatService.GetPressureByUserPreference(pressure);
		}

		public void SetPressureFromTireMatricsDongle(string value)
		{
			value = Regex.Replace(value, "[^0-9.,$]", "");
			// The bar reading is converted to the user's pressure unit, and a null result is
			// stored as 0.0.
			UntrackedInspectionDetail.Pressure = Belvabex.Common.App.Core.PressureUnitConverter.ConvertFromBar(new double?(Convert.ToDouble(value)), (PressureUnit)(int)_accountService.CurrentUser.PressureUnit) ?? 0.0;
			StrPressure = Belvabex.Common.App.Core.PressureUnitConverter.FormatPressureValueToString(UntrackedInspectionDetail.Pressure, (PressureUnit)(int)_accountService.CurrentUser.PressureUnit, _userCultureInfo);
			// Manual pressure entry is turned off once the dongle supplies the value, and the
			// whole detail raises a change notification.
			IsPressureEnabled = false;
			this.RaisePropertyChanged("UntrackedInspectionDetail");
			// The confirmation sound runs on the thread pool and is not awaited, so this method
			// returns without waiting for it.
			Task.Run(async delegate
			{
				await _platformService.PlaySound("pressure.wav");
			});
		}
	}
}
