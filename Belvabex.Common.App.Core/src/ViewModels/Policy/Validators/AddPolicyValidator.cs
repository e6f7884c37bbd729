/*
 * Validates the maintenance policy details view model in three groups of rules. Range and length
 * checks sit outside any rule set, required-field checks are in the RequiredFields set, and a
 * duplicate-name lookup through the fleet service is in the PolicyName set. Every bound and
 * message is fixed when the validator is constructed, with text taken from the resource loader.
 * ValidatePolicyName runs only the name lookup, while ValidateAll runs every group. Both go
 * through ValidateAsync, which the asynchronous name rule needs.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using FluentValidation;

namespace Belvabex.Common.App.Core.ViewModels.Policy.Validators
{
    class AddPolicyValidator : AbstractValidator<AddMaintenancePolicyDetailsPageViewModel>
    {
        private const string DEFAULTS_PLUS_REQUIRED_FIELDS = "default,RequiredFields";
        private const string REQUIRED_FIELDS = "RequiredFields";
        private const string POLICY_NAME = "PolicyName";
        /// <summary>
        /// ValidateAll splits this on commas; "default" selects the rules declared outside any rule
        /// set.
        /// </summary>
        private const string ALL_RULE_SETS = "default,RequiredFields,PolicyName";

        private readonly IResourceLoader resourceLoader;
        private readonly IFleetService fleetService;
        /// <summary>
        /// Scopes the duplicate-name lookup to this fleet.
        /// </summary>
        private readonly int fleetId;

        public AddPolicyValidator(int fleetId, IResourceLoader resourceLoader, IMismatchValidation mismatchDefault, IFleetService fleetService)
        {
            this.fleetId = fleetId;
            this.resourceLoader = resourceLoader;
            this.fleetService = fleetService;

            RuleFor(r => r.WarningLimitValue)
                .InclusiveBetween(0, 20)
                .WithMessage($"{resourceLoader.GetString("MustBeBetween")} 0 - 20");
            // The mismatch bounds are read from mismatchDefault once, here, and the same values
            // feed the message; for example, bounds 5 and 30 give "MustBeBetween 5 - 30".
            RuleFor(r => r.DualPressureMismatchValue)
                .InclusiveBetween(mismatchDefault.GetMismatchMinimumValue(), mismatchDefault.GetMismatchMaximumValue())
                .WithMessage(resourceLoader.GetString("MustBeBetween") + $" {mismatchDefault.GetMismatchMinimumValue()} - {mismatchDefault.GetMismatchMaximumValue()}");
            RuleFor(r => r.AxlePressureMismatchValue)
                .InclusiveBetween(mismatchDefault.GetMismatchMinimumValue(), mismatchDefault.GetMismatchMaximumValue())
                .WithMessage(resourceLoader.GetString("MustBeBetween") + $" {mismatchDefault.GetMismatchMinimumValue()} - {mismatchDefault.GetMismatchMaximumValue()}");
            RuleFor(r => r.CriticalLimitValue)
                .InclusiveBetween(0, 50)
                .WithMessage($"{resourceLoader.GetString("MustBeBetween")} 0 - 50");
            // Cross-field rule: a warning of 10 with a critical of 8 fails, while equal values
            // pass. CriticalLimitValue can therefore report both this failure and the 0 - 50 range
            // failure.
            RuleFor(r => r.CriticalLimitValue)
                .GreaterThanOrEqualTo(r => r.WarningLimitValue)
                .WithMessage($"{resourceLoader.GetString("GreaterThanOrEqual")} {resourceLoader.GetString("WarningLimit")}");
            RuleFor(r => r.PolicyNameValue)
                .MaximumLength(200)
                .WithMessage(resourceLoader.GetString("MaxCharacterLimitReached"));
            RuleFor(r => r.MaxDaysBetweenInspectionValue)
                .InclusiveBetween(0, 100)
                .WithMessage($"{resourceLoader.GetString("MustBeBetween")} 0 - 100");
            RuleSet(REQUIRED_FIELDS, () => {
                // Vehicle policies need no name, so this requirement applies only when
                // IsVehiclePolicy is false.
                RuleFor(r => r.PolicyNameValue)
                    .NotEmpty()
                    .When(vm => !vm.PolicyAdapter.IsVehiclePolicy)
                    .WithMessage(resourceLoader.GetString("Message_FS_Required"));
                RuleFor(r => r.VehicleLayoutValue)
                    .NotEmpty()
                    .WithMessage(resourceLoader.GetString("Message_FS_Required"));
                RuleFor(r => r.WarningLimitValue)
                    .NotEmpty()
                    .WithMessage(resourceLoader.GetString("Message_FS_Required"));
                RuleFor(r => r.CriticalLimitValue)
                    .NotEmpty()
                    .WithMessage(resourceLoader.GetString("Message_FS_Required"));
                RuleFor(r => r.DualPressureMismatchValue)
                    .NotEmpty()
                    .WithMessage(resourceLoader.GetString("Message_FS_Required"));
            });
            RuleSet(POLICY_NAME, () => {
                RuleFor(r => r.PolicyNameValue)
                    .MustAsync(async (string policyName, CancellationToken _) => { return !(await fleetService.CheckForExistingPolicyWithMatchingName(fleetId, policyName)); })
                    .When(vm => !string.IsNullOrEmpty(vm.PolicyNameValue) && !vm.PolicyAdapter.IsVehiclePolicy)
                    .WithMessage(resourceLoader.GetString("DuplicateNameExists"));
            });
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidatePolicyName(AddMaintenancePolicyDetailsPageViewModel viewModel)
        {
            // Runs only the PolicyName set, so range and required rules are not checked here.
            return await this.ValidateAsync(viewModel, o => o.IncludeRuleSets(POLICY_NAME));
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAll(AddMaintenancePolicyDetailsPageViewModel viewModel)
        {
            return await this.ValidateAsync(viewModel, o => o.IncludeRuleSets(ALL_RULE_SETS.Split(',')));
        }

        private async Task<bool> CheckPolicyNameExists(string policyName, CancellationToken a)
        {
            return !(await fleetService.CheckForExistingPolicyWithMatchingName(fleetId, policyName));
        }
    }
}
