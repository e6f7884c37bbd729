/*
 * Lets the user enter a tire's RFID code and resolves it to a fleet new-tire record. Prepare
 * stores the navigation parameter, and Initialize reads the fleet id from it and sets up
 * validation on TireId. Submit validates the entry, parses it as an SGTIN and asks the fleet
 * service for tires that match its company and item codes within that fleet. The result goes out
 * as an RFIDMessage carrying the serial number and the chosen tire id, or null when nothing
 * matches. After a single or user-picked match the page closes, and with several matches the list
 * is exposed for the user to pick from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvabex.Common.App.Core.Utilities.Dialogs;
using Belvabex.Common.App.Core.ViewModels;
using Belvabex.ToolboxTouch.App.Core.Messages;
using Belvabex.ToolboxTouch.Domain.Helpers;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace Belvabex.ToolboxTouch.App.Core.ViewModels
{
    public class RFIDPageViewModel : BaseViewModel, IMvxViewModel<SimpleNavigationParameter>
    {
        private readonly IFleetService _fleetService;
        private readonly IAnalyticsService analyticsService;
        private readonly IMvxNavigationService navigationService;
        private SimpleNavigationParameter simpleNavigationParameter;

        public RFIDPageViewModel(IResourceLoader resourceLoader, IMvxMessenger messenger, 
            IFleetService fleetService, IAnalyticsService analyticsService, IMvxNavigationService navigationService)
        {
            ResourceLoader = resourceLoader;
            _fleetService = fleetService;
            _messenger = messenger;
            this.navigationService = navigationService;
            this.analyticsService = analyticsService;
            GoBackCommand = new MvxCommand(DoGoBackCommand);
            SubmitCommand = new MvxCommand(DoSubmitCommand);
            FleetNewTireSelectedAction = new Action<object>(FleetNewTireSelectedChange);
        }

        /// <summary>
        /// Bound to the view's list selection for the multi-match case, and ignores anything that
        /// isn't a FleetNewTire. It reads the serial number from sgtin, so it depends on a prior
        /// submit having parsed the entry.
        /// </summary>
        private void FleetNewTireSelectedChange(object obj)
        {
            if (obj != null && obj is FleetNewTire)
            {
                SelectedFleetNewTire = (FleetNewTire)obj;
                _messenger.Publish(new RFIDMessage(sgtin.SerialNumber.ToString(), SelectedFleetNewTire.Id));
                DoGoBackCommand();
            }
        }
        #region Private Property

        private MvxCommand _submitCommand;
        private IMvxMessenger _messenger;

        public MvxCommand SubmitCommand
        {
            get => _submitCommand;
            set => _submitCommand = value;
        }

        private int _fleetId;

        public Action<object> FleetNewTireSelectedAction { get; private set; }

        private string _tireId;

        public string TireId
        {
            get { return _tireId; }
            set
            {
                _tireId = value;
                RaisePropertyChanged(() => TireId);
            }
        }

        #endregion

        public Sgtin sgtin { get; set; }

        private List<FleetNewTire> _fleetNewTires;

        public List<FleetNewTire> FleetNewTires
        {
            get { return _fleetNewTires; }
            private set
            {
                _fleetNewTires = value;
                RaisePropertyChanged(() => FleetNewTires);
            }
        }

        private FleetNewTire _selectedFleetNewTire;

        public FleetNewTire SelectedFleetNewTire
        {
            get { return _selectedFleetNewTire; }
            set
            {
                _selectedFleetNewTire = value;
                RaisePropertyChanged(() => SelectedFleetNewTire);
            }
        }

        private async void DoSubmitCommand()
        {
            // Clearing first keeps errors from an earlier submit, such as the SGTIN error added
            // below, from carrying over into this pass.
            Errors.Clear();
            ValidateAllProperties();

            if (!HasErrors)
            {
                sgtin = SgtinHelper.ParseSGTIN(TireId);
                if (sgtin.IsValid)
                {
                    // The query uses only the company and item codes plus the fleet id; the serial
                    // number is not part of it and is only passed on in the message.
                    var results = await _fleetService.GetFleetNewTireFromCompanyItem(sgtin.CompanyCode.ToString(), sgtin.ItemCode.ToString(),_fleetId);

                    FleetNewTires = results;
                    if (FleetNewTires == null || FleetNewTires.Count == 0)
                    {
                        // With no match the serial number is still published, with a null tire id,
                        // but the page stays open behind the message.
                        _messenger.Publish(new RFIDMessage(sgtin.SerialNumber.ToString(), null));
                        await
                        UserDialogs.ShowMessageAsync(this["NoProduct"]);
                    }
                    else if (FleetNewTires.Count == 1)
                    {
                        // Exactly one match is chosen automatically. With two or more matches
                        // nothing happens here; the bound FleetNewTires list lets the user pick,
                        // and FleetNewTireSelectedChange handles that choice.
                        SelectedFleetNewTire = FleetNewTires.FirstOrDefault();
                        _messenger.Publish(new RFIDMessage(sgtin.SerialNumber.ToString(), SelectedFleetNewTire.Id));
                        DoGoBackCommand();
                    }
                }
                else
                {
                    // An entry that passes validation but doesn't parse as a valid SGTIN reuses
                    // the required-field message as its error.
                    Errors.Add("TireId", ResourceLoader.GetString("Message_FS_Required"));
                }
            }
        }

        private string NavigatedFrom;
        /// <summary>
        /// Runs after Prepare; the fleet id and validation rules are set up here only when a
        /// navigation parameter was supplied.
        /// </summary>
        public override System.Threading.Tasks.Task Initialize()
        {
            if (simpleNavigationParameter != null)
            {
                Initialize(simpleNavigationParameter);
            }
            return base.Initialize();
        }
        #region Initialize, Prepare

        /// <summary>
        /// fleetId must be a boxed int, because the unboxing cast throws for any other type.
        /// </summary>
        public void Initialize(object fleetId)
        {
            TireId = string.Empty;
            _fleetId = (int)fleetId;
            ConfigureValidationRules();
        }

        public void Initialize(int fleetId)
        {
            TireId = string.Empty;
            _fleetId = fleetId;
            ConfigureValidationRules();
        }

        /// <summary>
        /// Expects NavigateFor and FLEETID entries, and FLEETID must convert to an int.
        /// </summary>
        public void Initialize(SimpleNavigationParameter parameter)
        {
            TireId = string.Empty;
            NavigatedFrom = parameter.Parameters["NavigateFor"];
            _fleetId = Convert.ToInt32(parameter.Parameters["FLEETID"]);
            ConfigureValidationRules();
        }
        #endregion

        /// <summary>
        /// Closes this view model through the navigation service once a tire id has been published.
        /// </summary>
        private async void DoGoBackCommand()
        {
            await navigationService.Close(this);           
        }

        #region Validation Configuration

        /// <summary>
        /// Each Initialize overload calls this, so every entry path gets the same rules: TireId is
        /// required and has a length rule of 24, both reporting one resource message. Failures are
        /// tracked before being rethrown.
        /// </summary>
        private void ConfigureValidationRules()
        {
            try
            {
                var message = ResourceLoader.GetString("Message_FS_Required");
                Validator.AddRequiredRule(() => TireId, message);
                Validator.StringLengthRule(() => TireId, 24, message);
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Only stores the parameter; the Initialize override applies it later.
        /// </summary>
        public void Prepare(SimpleNavigationParameter parameter)
        {
            simpleNavigationParameter = parameter;
        }

        private char LI = '•';
    }
}
