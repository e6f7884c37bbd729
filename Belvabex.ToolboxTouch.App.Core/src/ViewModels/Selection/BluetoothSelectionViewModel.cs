/*
 * Single-choice Bluetooth device picker. Initialize starts a scan, subscribes to discovery events
 * and builds the list from the service's known devices. It then preselects the item whose text
 * matches the connected device's name. Discovered names not yet listed are appended and the filter
 * is reapplied. Save tries to connect behind a busy indicator; on failure it clears the selection,
 * reports any exception and shows an error, and on success or with no selection it unsubscribes
 * and hands off to the base save.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belvabex.Common.App.Core.Utilities;
using Belvabex.Common.App.Core.ViewModels.Selection;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.Navigation;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels.Selection
{
    public class BluetoothSelectionViewModel : BaseSelectionViewModel
    {
        private readonly IBluetoothService bluetoothService;
        private readonly ISelectableObjectFactory selectableObjectFactory;
        private readonly IAnalyticsService analyticsService;
        private readonly IDialogManager dialogManager;
        /// <summary>
        /// Starts true and is set false while a save is connecting; it returns to true only when
        /// the connection fails.
        /// </summary>
        private bool enableSelectionList;

        public bool EnableSelectionList
        {
            get => enableSelectionList;
            set => SetProperty(ref enableSelectionList, value);
        }

        public BluetoothSelectionViewModel(
            IMvxNavigationService navigationService,
            IResourceLoader resourceLoader,
            IBluetoothService bluetoothService,
            ISelectableObjectFactory selectableObjectFactory, 
            IAnalyticsService analyticsService,
            IDialogManager dialogManager) : base(navigationService, resourceLoader)
        {
            this.bluetoothService = bluetoothService;
            this.selectableObjectFactory = selectableObjectFactory;
            this.analyticsService = analyticsService;
            this.dialogManager = dialogManager;

            EnableSelectionList = true;
        }

        public override async Task Initialize()
        {
            // The scan call's result is not awaited, so Initialize goes on to build the list while
            // discovery events can still arrive.
            InitializeBluetooth();
            Title = ResourceLoader.GetString("BluetoothDevices");

            AvailableItems = bluetoothService
                .GetBluetoothDevices()
                .Select(b => selectableObjectFactory.Build(b))
                .ToList();

            SelectedItem = AvailableItems.FirstOrDefault(b => b.DisplayText == bluetoothService.ConnectedDevice?.Name);
            IsDoneVisible = true;

            // The base initialization runs last, after AvailableItems and the preselection are in
            // place.
            await base.Initialize();
        }

        protected override async Task HandleSave()
        {
            EnableSelectionList = false;
            if (SelectedItem != null)
            {
                dialogManager.ShowBusyIndicator(ResourceLoader.GetString("Connecting"), string.Empty, false);
                var connectTask = bluetoothService.ConnectToDeviceAsync(SelectedItem.DisplayText);
                // WhenAny with a single task waits for it to finish without rethrowing its
                // exception, so failure is judged by ConnectedDevice being null and the exception
                // is read from the task afterwards.
                await Task.WhenAny(connectTask);
                dialogManager.HideBusyIndicator();
                if (bluetoothService.ConnectedDevice == null)
                {
                    SelectedItem = null;
                    if (connectTask.Exception != null)
                        analyticsService.TrackError(connectTask.Exception);
                    await dialogManager.ShowMessageAsync(ResourceLoader.GetString("UnableToConnectToDevice"), ResourceLoader.GetString("Error"));
                    EnableSelectionList = true;
                    return;
                }
            }

            // The failure path returns before this point, so discovery keeps adding devices while
            // the user picks again.
            bluetoothService.DeviceDiscovered -= HandleBluetoothDeviceDiscovered;

            await base.HandleSave();
        }

        private void InitializeBluetooth()
        {
            bluetoothService.ScanDevicesAsync();
            bluetoothService.DeviceDiscovered += HandleBluetoothDeviceDiscovered;
        }

        private void HandleBluetoothDeviceDiscovered(object sender, string arg)
        {
            // Comparing with false skips the add when AvailableItems is null, because Any through
            // `?.` then yields null. Names are compared exactly, so a repeated announcement of the
            // same name is ignored.
            if (AvailableItems?.Any(b => b.DisplayText.Equals(arg)) == false)
            {
                AvailableItems.Add(GetBluetoothSelectable(arg));
                Filter();
            }
        }

        private Common.App.Core.ViewModels.Selection.Models.ISelectable GetBluetoothSelectable(string deviceName)
        {
            // The factory receives a device object with only its Name set.
            return selectableObjectFactory.Build(new Domain.Model.BluetoothDevice { Name = deviceName });
        }
    }
}
