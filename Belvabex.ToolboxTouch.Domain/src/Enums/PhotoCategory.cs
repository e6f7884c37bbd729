namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// What an inspection photo shows, stored as a number in InspectionCategory.
    /// </summary>
    public enum PhotoCategory
    {
        Fitment = 1
    }
}
