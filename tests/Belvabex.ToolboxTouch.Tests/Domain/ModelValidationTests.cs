using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Validation;
using Xunit;

namespace Belvabex.ToolboxTouch.Tests.Domain
{
    /// <summary>
    /// The DataAnnotations rules declared on the models, as the screens run them: through
    /// ValidatableBindableBase (SetProperty, ValidateProperties, Errors).
    /// </summary>
    public class ModelValidationTests
    {
        private const string Required = "This field is required.";

        /// <summary>
        /// RequestProductPage saves only when ValidateProperties passes: size, brand and pattern
        /// must each be chosen (id 1 or more); the failing one carries the required message.
        /// </summary>
        [Theory]
        [InlineData(1, 1, 1, null)]
        [InlineData(0, 1, 1, nameof(Product.SizeId))]
        [InlineData(1, 0, 1, nameof(Product.BrandId))]
        [InlineData(1, 1, 0, nameof(Product.PatternId))]
        public void Product_ValidateProperties_RequiresSizeBrandAndPattern(int sizeId, int brandId, int patternId, string invalidProperty)
        {
            var product = new Product { SizeId = sizeId, BrandId = brandId, PatternId = patternId };

            Assert.Equal(invalidProperty == null, product.ValidateProperties());
            foreach (var name in new[] { nameof(Product.SizeId), nameof(Product.BrandId), nameof(Product.PatternId) })
                Assert.Equal(name == invalidProperty ? new[] { Required } : new string[0], product.Errors[name].ToArray());
        }

        /// <summary>
        /// Setting a property validates it and fills Errors (raising ErrorsChanged); a valid value
        /// clears it again. While IsValidationEnabled is off (as TrackerInspection does while it
        /// resets fields) nothing is checked and ValidateProperties passes.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SetProperty_FillsErrors_OnlyWhileValidationIsEnabled(bool validationEnabled)
        {
            var product = new Product { SizeId = 3, BrandId = 1, PatternId = 1 };
            product.Errors.IsValidationEnabled = validationEnabled;
            var changed = new List<string>();
            product.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            product.SizeId = 0;

            Assert.Equal(validationEnabled ? new[] { Required } : new string[0], product.Errors[nameof(Product.SizeId)].ToArray());
            Assert.Equal(validationEnabled ? new[] { nameof(Product.SizeId) } : new string[0], changed.ToArray());
            Assert.Equal(!validationEnabled, product.ValidateProperties());

            product.SizeId = 4;
            Assert.Empty(product.Errors[nameof(Product.SizeId)]);
            Assert.True(product.ValidateProperties());
        }

        /// <summary>
        /// RequiredIf: the regrooving cost is required only while its switch is on; 0 is a value.
        /// </summary>
        [Theory]
        [InlineData(true, null, true)]
        [InlineData(true, 0d, false)]
        [InlineData(false, null, false)]
        public void FleetSavingProjector_RegroovingCost_RequiredOnlyWhileSwitchIsOn(bool switchOn, double? cost, bool expectRequired)
        {
            var projector = new FleetSavingProjector { IsRegroovingCostValidatorOn = switchOn, RegroovingCost = cost };

            projector.ValidateProperties();

            Assert.Equal(expectRequired ? new[] { Required } : new string[0], projector.Errors[nameof(FleetSavingProjector.RegroovingCost)].ToArray());
        }

        /// <summary>
        /// Vehicle: the tyre warning limit must be strictly below the critical limit; an empty
        /// limit on either side is not compared.
        /// </summary>
        [Theory]
        [InlineData(29, 30, true)]
        [InlineData(30, 30, false)]
        [InlineData(31, 30, false)]
        [InlineData(null, 30, true)]
        [InlineData(20, null, true)]
        public void Vehicle_WarningLimit_MustBeBelowCriticalLimit(int? warning, int? critical, bool expectValid)
        {
            var vehicle = new Vehicle { WarningLimit = (byte?)warning, CriticalLimit = (byte?)critical };
            var results = new List<ValidationResult>();

            var valid = Validator.TryValidateProperty(vehicle.WarningLimit,
                new ValidationContext(vehicle) { MemberName = nameof(Vehicle.WarningLimit) }, results);

            Assert.Equal(expectValid, valid);
            Assert.Equal(expectValid ? new string[0] : new[] { ErrorMessagesHelper.WarningLimitLessThanErrorMessage },
                results.Select(r => r.ErrorMessage).ToArray());
        }

        /// <summary>
        /// Every validation attribute on the Domain types that names its message by resource must
        /// find it; otherwise validating that property throws instead of reporting the error.
        /// </summary>
        [Fact]
        public void ResourceNamedValidationMessages_AllResolve()
        {
            var attributes = typeof(Product).Assembly.GetTypes()
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .SelectMany(p => p.GetCustomAttributes<ValidationAttribute>()
                        .Where(a => a.ErrorMessageResourceType != null || a.ErrorMessageResourceName != null)
                        .Select(a => (Where: t.Name + "." + p.Name, Attribute: a))))
                .ToList();

            Assert.NotEmpty(attributes);
            var broken = new List<string>();
            foreach (var (where, attribute) in attributes)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(attribute.FormatErrorMessage("Field")))
                        broken.Add(where + ": empty message");
                }
                catch (Exception e)
                {
                    broken.Add(where + ": " + e.Message);
                }
            }

            Assert.Empty(broken);
        }
    }
}
