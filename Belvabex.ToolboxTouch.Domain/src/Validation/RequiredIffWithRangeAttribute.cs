/*
 * Validation attribute that rejects a value only when Convert.ToInt32 gives 0, which includes
 * null; no other bound is checked and no other property is read.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    public sealed class RequiredIffWithRangeAttribute : ValidationAttribute
    {
        public string PropertyName { get; private set; }
        public object[] Values { get; private set; }

        public RequiredIffWithRangeAttribute()
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // An empty string does not reach a result: Convert.ToInt32 of "" throws
            // FormatException. A value of 0.4 rounds to 0 and fails.
            if (Convert.ToInt32(value) == 0)
                return new ValidationResult(this.ErrorMessage);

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
