/*
 * A data-annotations check that the marked property is less than (or, when allowed, equal to)
 * another property of the same object. Both values go through decimal. A misspelt property name
 * gives a failed result rather than an exception.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Validation
{
    /// <summary>
    /// The value must be less than the number held by another property of the same object
    /// (or equal to it when AllowEquality is true). A null on either side passes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class NumericLessThanAttribute : ValidationAttribute
    {
        public NumericLessThanAttribute(string otherProperty)
        {
            OtherProperty = otherProperty;
        }

        public string OtherProperty { get; private set; }

        public bool AllowEquality { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Looks up the other property on the runtime type of the object being checked, so a
            // property inherited from a base class is found as well.
            var property = validationContext.ObjectType.GetRuntimeProperty(OtherProperty);
            if (property == null)
                return new ValidationResult(string.Format(CultureInfo.CurrentCulture, "Unknown property {0}.", OtherProperty));

            var other = property.GetValue(validationContext.ObjectInstance);
            if (value == null || other == null)
                return ValidationResult.Success;

            // Both sides become decimal with the invariant culture, so ints, doubles and
            // invariant-formatted strings compare alike; a NaN, infinite or unparsable value
            // throws here instead of failing validation.
            var thisValue = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            var otherValue = Convert.ToDecimal(other, CultureInfo.InvariantCulture);

            // For example, 30 against 30 fails unless AllowEquality is true, while 29.5 against 30
            // always passes.
            var isValid = AllowEquality ? thisValue <= otherValue : thisValue < otherValue;
            return isValid
                ? ValidationResult.Success
                : new ValidationResult(FormatErrorMessage(validationContext.DisplayName),
                    validationContext.MemberName != null ? new[] { validationContext.MemberName } : null);
        }
    }
}
