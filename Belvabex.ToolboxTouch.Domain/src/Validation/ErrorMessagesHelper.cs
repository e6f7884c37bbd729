namespace Belvabex.ToolboxTouch.Domain.Validation
{
    /// <summary>
    /// Validation messages, looked up by name through ErrorMessageResourceType /
    /// ErrorMessageResourceName of the DataAnnotations attributes on the models. {0} is the
    /// property name, and for ranges {1} and {2} are the bounds.
    /// </summary>
    public static class ErrorMessagesHelper
    {
        public static string RequiredErrorMessage => "This field is required.";

        public static string InvalidErrorMessage => "The value is not valid.";

        public static string LifeInvalidRangeErrorMessage => "Life must be between {1} and {2}.";

        public static string LimitInvalidRangeErrorMessage => "The limit must be between {1} and {2}.";

        public static string RetreadCocRatioRangeErrorMessage => "The retread ratio must be between {1} and {2}.";

        public static string ShareRangeErrorMessage => "The share must be between {1} and {2}.";

        public static string TotalNoOfUnitsRangeErrorMessage => "The number of units must be between {1} and {2}.";

        public static string VehicleNumberInvalidLengthErrorMessage => "The vehicle number can be at most {1} characters long.";

        public static string WarningLimitLessThanErrorMessage => "The warning limit must be less than the critical limit.";

        public static string YearlyDemandRangeErrorMessage => "The yearly demand must be between {1} and {2}.";
    }
}
