using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    /// <summary>
    /// Bindable model whose properties are checked with their DataAnnotations attributes each
    /// time SetProperty changes them; the messages are kept in Errors, per property name.
    /// </summary>
    public abstract class ValidatableBindableBase : BindableBase, IValidatableBindableBase
    {
        private readonly BindableValidator _bindableValidator;

        protected ValidatableBindableBase()
        {
            _bindableValidator = new BindableValidator(this);
            _bindableValidator.ErrorsChanged += OnErrorsChanged;
        }

        // A column of the tables: the master queries select it.
        [JsonIgnore]
        public bool IsValidationEnabled
        {
            get => _bindableValidator.IsValidationEnabled;
            set => _bindableValidator.IsValidationEnabled = value;
        }

        [SQLite.Ignore, JsonIgnore]
        public BindableValidator Errors => _bindableValidator;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors()
        {
            return _bindableValidator.GetAllErrors();
        }

        public bool ValidateProperties()
        {
            return _bindableValidator.ValidateProperties();
        }

        public void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors)
        {
            _bindableValidator.SetAllErrors(entityErrors);
        }

        /// <summary>
        /// Stores the value, raises PropertyChanged and then validates the property.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            var result = base.SetProperty(ref storage, value, propertyName);

            if (result && !string.IsNullOrEmpty(propertyName))
                _bindableValidator.ValidateProperty(propertyName);

            return result;
        }

        private void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ErrorsChanged?.Invoke(this, e);
        }
    }
}
