/*
 * Validation attribute that acts only while a named bool property on the object is true. It then
 * rejects a null or empty value with ErrorMessage, and a value whose Convert.ToInt32 result is 0
 * with a fixed message.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    public sealed class RequiredIffAttribute : ValidationAttribute
    {
        public string PropertyName { get; private set; }
        public object[] Values { get; private set; }

        public RequiredIffAttribute(string propertyName, params object[] equalsValues)
        {
            this.PropertyName = propertyName;
            this.Values = equalsValues;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var isRequired = this.IsRequired(validationContext);
            if (isRequired && string.IsNullOrEmpty(Convert.ToString(value)))
                return new ValidationResult(this.ErrorMessage);

            // Convert.ToInt32 rounds half to even, so 0.4 and 0.5 both become 0 and fail while 1.5
            // becomes 2; a non-numeric string throws FormatException here.
            if (isRequired && Convert.ToInt32(value) == 0)
                return new ValidationResult("Life value should be greater than 0");

            return ValidationResult.Success;
        }

        private bool IsRequired(ValidationContext validationContext)
        {
            return (bool)validationContext.ObjectType
                .GetTypeInfo()
                .GetDeclaredProperty(this.PropertyName)
                .GetValue(validationContext.ObjectInstance);
        }
    }
}
