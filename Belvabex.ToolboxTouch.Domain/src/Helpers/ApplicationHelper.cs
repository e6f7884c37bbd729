namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Static fields shared across the whole process, not per instance.
    /// </summary>
    public static class ApplicationHelper
    {
        /// <summary>
        /// Without assignment these hold their enum zero values: Light, Windows and Toolbox.
        /// </summary>
        public static ApplicationTheme SelectedTheme;
        public static ApplicationPlatform SelectedPlatform;
        public static Applications SelectedApplication;

        public enum ApplicationTheme
        {
            Light = 0,
            Dark = 1
        }

        public enum ApplicationPlatform
        {
            Windows = 0,
            iOS = 1,
            Android = 2
        }

        /// <summary>
        /// Tyre product categories; the numbers are those of Model.SizeProductCategory.
        /// </summary>
        public enum ProductType
        {
            Tbr = 1,
            Psr = 2,
            Ltr = 4,
            Otr = 5,
            Id = 6,
            Agr = 7,
            Acc = 8
        }

        public enum Applications
        {
            Toolbox = 0,
            CountSurvey = 1,
            TTMS = 2,

            // Names used by callers elsewhere in the app; they come after the values above and have no
            // description or sort order of their own.
            YardCheck
        }
    }
}
