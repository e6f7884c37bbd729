namespace Belvabex.ToolboxTouch.Domain.Utilities
{
    /// <summary>
    /// Class ApplicationContext, Note that this class does not need to have INotifyPropertyChanged.
    /// </summary> 
    public class ApplicationContext
    {
        /// <summary>
        /// Static, so every caller in the process shares one value per setting. Each stays null
        /// until assigned.
        /// </summary>
        public static string ApiUrl { get; set; }
        public static string AppCenterSecret { get; set; }
        public static string Environment { get; set; }
        public static string WebUrl { get; set; }
    }
}
