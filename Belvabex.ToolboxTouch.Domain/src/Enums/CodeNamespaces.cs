namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Code namespaces of stored code values; the name is stored.
    /// </summary>
    public enum CodeNamespaces
    {
        UserFavourites
    }
}
