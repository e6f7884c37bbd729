using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    /// <summary>
    /// Holds the validation errors of one model, per property name, and checks properties with
    /// their DataAnnotations attributes. While IsValidationEnabled is false nothing is checked.
    /// </summary>
    public class BindableValidator
    {
        private static readonly ReadOnlyCollection<string> NoErrors = new ReadOnlyCollection<string>(new List<string>());

        private readonly object _entityToValidate;
        private readonly Dictionary<string, ReadOnlyCollection<string>> _errors = new Dictionary<string, ReadOnlyCollection<string>>();

        public BindableValidator(object entityToValidate)
        {
            _entityToValidate = entityToValidate ?? throw new ArgumentNullException(nameof(entityToValidate));
            IsValidationEnabled = true;
        }

        public bool IsValidationEnabled { get; set; }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// The errors of one property; an empty collection when it has none.
        /// </summary>
        public ReadOnlyCollection<string> this[string propertyName]
        {
            get
            {
                return propertyName != null && _errors.TryGetValue(propertyName, out var errors) ? errors : NoErrors;
            }
        }

        public ReadOnlyDictionary<string, ReadOnlyCollection<string>> GetAllErrors()
        {
            return new ReadOnlyDictionary<string, ReadOnlyCollection<string>>(new Dictionary<string, ReadOnlyCollection<string>>(_errors));
        }

        /// <summary>
        /// Replaces the whole error set; properties that lose or gain errors raise ErrorsChanged.
        /// </summary>
        public void SetAllErrors(IDictionary<string, ReadOnlyCollection<string>> entityErrors)
        {
            var changed = new HashSet<string>(_errors.Keys);
            _errors.Clear();

            if (entityErrors != null)
            {
                foreach (var item in entityErrors)
                {
                    if (item.Value != null && item.Value.Count > 0)
                    {
                        _errors[item.Key] = item.Value;
                        changed.Add(item.Key);
                    }
                }
            }

            foreach (var propertyName in changed)
                OnErrorsChanged(propertyName);
        }

        /// <summary>
        /// Checks one public property against its validation attributes and stores the messages.
        /// Returns true when the property is valid (or validation is off, or no such property).
        /// </summary>
        public bool ValidateProperty(string propertyName)
        {
            if (!IsValidationEnabled || string.IsNullOrEmpty(propertyName))
                return true;

            var property = _entityToValidate.GetType().GetRuntimeProperty(propertyName);
            if (property == null || property.GetIndexParameters().Length > 0)
                return true;

            var results = new List<ValidationResult>();
            var context = new ValidationContext(_entityToValidate) { MemberName = propertyName };
            var isValid = Validator.TryValidateProperty(property.GetValue(_entityToValidate), context, results);

            return SetPropertyErrors(propertyName, results.Select(r => r.ErrorMessage).ToList()) && isValid;
        }

        /// <summary>
        /// Checks every public property that carries a validation attribute. Returns true when all
        /// of them are valid.
        /// </summary>
        public bool ValidateProperties()
        {
            if (!IsValidationEnabled)
                return true;

            var isValid = true;
            foreach (var property in _entityToValidate.GetType().GetRuntimeProperties())
            {
                if (property.GetIndexParameters().Length > 0 || property.GetMethod == null || !property.GetMethod.IsPublic)
                    continue;
                if (!property.GetCustomAttributes<ValidationAttribute>(true).Any())
                    continue;

                isValid &= ValidateProperty(property.Name);
            }

            return isValid;
        }

        private bool SetPropertyErrors(string propertyName, IList<string> messages)
        {
            var had = _errors.TryGetValue(propertyName, out var old);

            if (messages.Count == 0)
            {
                if (had)
                {
                    _errors.Remove(propertyName);
                    OnErrorsChanged(propertyName);
                }
                return true;
            }

            if (!had || !old.SequenceEqual(messages))
            {
                _errors[propertyName] = new ReadOnlyCollection<string>(messages);
                OnErrorsChanged(propertyName);
            }
            return false;
        }

        private void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
