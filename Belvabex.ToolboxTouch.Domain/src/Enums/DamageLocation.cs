namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Where on the tyre a damage group lies; Damage.DamageLocationId holds the number.
    /// </summary>
    public enum DamageLocation
    {
        Unknown = 0,
        TyreExternalDamage = 1
    }
}
