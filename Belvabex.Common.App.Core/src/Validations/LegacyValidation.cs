using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Belvabex.Common.App.Core.Validations
{
    /// <summary>
    /// Rule-based validation for view models. Each rule is keyed by the property path of its
    /// expression, relative to the object it was written on: () => Vehicle.Number gives
    /// "Vehicle.Number", () => StrRTD1 gives "StrRTD1". Rules read the value when they run, so
    /// they see later edits. Errors holds one message per failing key (the first failing rule's,
    /// in the order the rules were added); a key that passes is removed.
    /// </summary>
    public class LegacyValidation
    {
        private static readonly Regex EmailPattern = new Regex(
            @"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly List<Rule> rules = new List<Rule>();

        public ObservableDictionary<string, string> Errors { get; } = new ObservableDictionary<string, string>();

        public bool HasErrors => Errors.Values.Any(message => !string.IsNullOrEmpty(message));

        /// <summary>
        /// Fails when the value is null, or an empty or blank string.
        /// </summary>
        public void AddRequiredRule(Expression<Func<object>> propertyExpression, string errorMessage)
        {
            var getValue = propertyExpression.Compile();
            AddRule(propertyExpression, () => !IsMissing(getValue()), errorMessage);
        }

        /// <summary>
        /// Fails when validateProperty returns false.
        /// </summary>
        public void AddValidationRule(Expression<Func<object>> propertyExpression, Func<bool> validateProperty, string errorMessage)
        {
            AddRule(propertyExpression, validateProperty, errorMessage);
        }

        /// <summary>
        /// Fails when the value lies outside min..max (both inclusive) or is text that is not a
        /// number. A missing value passes: pair it with a required rule where it is needed.
        /// </summary>
        public void AddRangeRule(Expression<Func<object>> propertyExpression, double min, double max, string errorMessage)
        {
            var getValue = propertyExpression.Compile();
            AddRule(propertyExpression, () => IsMissing(getValue()) || IsInRange(getValue(), min, max), errorMessage);
        }

        /// <summary>
        /// Required, and then at least 1: an id of 0 means nothing was chosen.
        /// </summary>
        public void RequiredIffWithRangeRule(Expression<Func<object>> propertyExpression, string errorMessage)
        {
            var getValue = propertyExpression.Compile();
            AddRule(propertyExpression, () =>
            {
                var value = getValue();
                return !IsMissing(value) && IsInRange(value, 1, double.MaxValue);
            }, errorMessage);
        }

        /// <summary>
        /// Fails when the text is longer than maxLength characters; no text passes.
        /// </summary>
        public void StringLengthRule(Expression<Func<object>> propertyExpression, int maxLength, string message)
        {
            var getValue = propertyExpression.Compile();
            AddRule(propertyExpression, () => (getValue() as string ?? string.Empty).Length <= maxLength, message);
        }

        /// <summary>
        /// Fails when there is text and it is not an e-mail address (name@domain.tld); no text
        /// passes.
        /// </summary>
        public void StringIsEmailRule(Expression<Func<object>> propertyExpression, string message)
        {
            var getValue = propertyExpression.Compile();
            AddRule(propertyExpression, () =>
            {
                var text = getValue() as string;
                return string.IsNullOrWhiteSpace(text) || EmailPattern.IsMatch(text.Trim());
            }, message);
        }

        public void ValidateAllProperties()
        {
            foreach (var key in rules.Select(rule => rule.Key).Distinct().ToList())
            {
                Validate(key);
            }
        }

        /// <summary>
        /// Runs the rules of one key, given as the property path (see the class summary). A name
        /// without rules changes nothing.
        /// </summary>
        public void ValidateProperty(string propertyName)
        {
            if (rules.Any(rule => rule.Key == propertyName))
            {
                Validate(propertyName);
            }
        }

        /// <summary>
        /// Clears every error message; the rules stay.
        /// </summary>
        public void ClearValidateProperty()
        {
            Errors.Clear();
        }

        public void RemoveAllRules()
        {
            rules.Clear();
            Errors.Clear();
        }

        /// <summary>
        /// The error message of one key, as a list of zero or one.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            var message = propertyName == null ? null : Errors[propertyName];
            return string.IsNullOrEmpty(message) ? new List<string>() : new List<string> { message };
        }

        private void AddRule(Expression<Func<object>> propertyExpression, Func<bool> isValid, string errorMessage)
        {
            rules.Add(new Rule(GetPropertyPath(propertyExpression), isValid, errorMessage));
        }

        private void Validate(string key)
        {
            var failed = rules.FirstOrDefault(rule => rule.Key == key && !rule.IsValid());
            if (failed != null)
            {
                Errors[key] = failed.ErrorMessage;
            }
            else
            {
                Errors.Remove(key);
            }
        }

        private static bool IsMissing(object value)
        {
            return value == null || (value is string text && string.IsNullOrWhiteSpace(text));
        }

        private static bool IsInRange(object value, double min, double max)
        {
            double number;
            if (value is string text)
            {
                if (!double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number)
                    && !double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                    return false;
                }
            }
            else if (value is IConvertible)
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            else
            {
                return false;
            }

            return number >= min && number <= max;
        }

        /// <summary>
        /// The member chain of the expression, stopping at the object it starts from (this, or a
        /// captured variable's holder).
        /// </summary>
        private static string GetPropertyPath(Expression<Func<object>> propertyExpression)
        {
            var body = propertyExpression.Body;
            if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            var names = new List<string>();
            var member = body as MemberExpression;
            while (member != null)
            {
                // The compiler's copy of this in a closure ("<>4__this") is not part of the path.
                if (!member.Member.Name.StartsWith("<"))
                {
                    names.Insert(0, member.Member.Name);
                }

                if (member.Expression is MemberExpression parent)
                {
                    member = parent;
                }
                else
                {
                    break;
                }
            }

            // A captured local variable is a field of the compiler's closure and keeps its own
            // name as the first part. Anything other than a member chain keeps its text.
            return names.Count > 0 ? string.Join(".", names) : body.ToString();
        }

        private class Rule
        {
            public Rule(string key, Func<bool> isValid, string errorMessage)
            {
                Key = key;
                IsValid = isValid;
                ErrorMessage = errorMessage;
            }

            public string Key { get; }
            public Func<bool> IsValid { get; }
            public string ErrorMessage { get; }
        }
    }
}
