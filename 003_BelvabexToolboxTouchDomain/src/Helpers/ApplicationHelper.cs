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

        public enum Applications
        {
            Toolbox = 0,
            CountSurvey = 1,
            TTMS = 2
        }
    }
}
