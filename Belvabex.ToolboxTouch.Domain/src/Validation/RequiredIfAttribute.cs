/*
 * Validation attribute that rejects a null or empty value only while a named bool property on the
 * same object is true. The value is tested by its Convert.ToString form, so 0 or false still
 * counts as present.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    public sealed class RequiredIfAttribute : ValidationAttribute
    {
        public string PropertyName { get; private set; }
        public object[] Values { get; private set; }

        public RequiredIfAttribute(string propertyName, params object[] equalsValues)
        {
            this.PropertyName = propertyName;
            this.Values = equalsValues;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (this.IsRequired(validationContext) && string.IsNullOrEmpty(Convert.ToString(value)))
                return new ValidationResult(this.ErrorMessage);

            return ValidationResult.Success;
        }

        /// <summary>
        /// GetDeclaredProperty searches only the runtime type itself, so the property must be
        /// declared there and be a bool; otherwise the null lookup or the cast throws during
        /// validation.
        /// </summary>
        private bool IsRequired(ValidationContext validationContext)
        {
            return (bool)validationContext.ObjectType
                .GetTypeInfo()
                .GetDeclaredProperty(this.PropertyName)
                .GetValue(validationContext.ObjectInstance);
        }
    }
}
