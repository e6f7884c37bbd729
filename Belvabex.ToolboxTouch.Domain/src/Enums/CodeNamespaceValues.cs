namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Kinds of user favourites; stored as the number text (ToString("D")) in UserFavourite.Component.
    /// </summary>
    public enum CodeNamespaceValues
    {
        Fleet = 1,
        Depot = 2,
        DepotAssign = 3,
        TyreGaugeFleet = 4
    }
}
