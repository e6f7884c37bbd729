namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Fixed message texts shown without a resource lookup.
    /// </summary>
    public static class ApplicationResources
    {
        public const string SelectedSamePosition = "You selected the same position; your changes were not saved.";
    }
}
