/*
 * Base view model that forwards validation rules and checks to a LegacyValidation instance it
 * creates and owns. Errors exposes the validator's own error dictionary so views can bind to it.
 * Each validate or clear call raises a HasErrors change so that bound controls read the flag
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using MvvmCross.ViewModels;
using Belvabex.Common.App.Core.Validations;

namespace Belvabex.Common.App.Core.ViewModels
{
    public class BaseValidatableViewModel : MvxViewModel, INotifyPropertyChanged
    {
        protected readonly LegacyValidation Validator;

        protected BaseValidatableViewModel()
        {
            Validator = new LegacyValidation();
            // Errors shares the validator's collection; assigning another dictionary later
            // detaches it from the validator's results.
            Errors = Validator.Errors;
        }

        public ObservableDictionary<string, string> Errors { get; set; }

        /// <summary>
        /// Read straight from the validator and raised only by the validate and clear methods
        /// below, so adding or removing rules does not notify.
        /// </summary>
        public bool HasErrors => Validator.HasErrors;

        public void AddValidationRule(Expression<Func<object>> propertyExpression, Func<bool> validateProperty, string errorMessage)
        {
            Validator.AddValidationRule(propertyExpression, validateProperty, errorMessage);
        }

        public void RemoveAllRules()
        {
            Validator.RemoveAllRules();
        }

        public IEnumerable GetErrors(string propertyName)
        {
            return Validator.GetErrors(propertyName);
        }

        public virtual void ValidateAllProperties()
        {
            Validator.ValidateAllProperties();
            RaisePropertyChanged(() => HasErrors);
        }

        /// <summary>
        /// With no argument the caller's member name is used, so calling this inside a property
        /// setter validates that property.
        /// </summary>
        public void ValidateProperty([CallerMemberName]string propertyName = "")
        {
            Validator.ValidateProperty(propertyName);
            RaisePropertyChanged(() => HasErrors);
        }

        public void ClearValidateProperty()
        {
            Validator.ClearValidateProperty();
            RaisePropertyChanged(() => HasErrors);
        }
    }
}
