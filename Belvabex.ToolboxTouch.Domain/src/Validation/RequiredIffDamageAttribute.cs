/*
 * Validation attribute that always treats the value as required and reads no other property. Null
 * or empty text fails, and so does anything Convert.ToInt32 turns into 0; both failures return
 * ErrorMessage.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    public sealed class RequiredIffDamageAttribute : ValidationAttribute
    {
        public string PropertyName { get; private set; }
        public object[] Values { get; private set; }

        public RequiredIffDamageAttribute()
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // With the flag fixed at true, "0" passes the empty check but fails the zero check,
            // while 0.6 rounds to 1 and passes.
            var isRequired = true;
            if (isRequired && string.IsNullOrEmpty(Convert.ToString(value)))
                return new ValidationResult(this.ErrorMessage);

            if (isRequired && Convert.ToInt32(value) == 0)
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
