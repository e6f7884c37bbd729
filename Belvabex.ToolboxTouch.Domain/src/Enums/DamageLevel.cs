namespace Belvabex.ToolboxTouch.Domain.Enums
{
    /// <summary>
    /// Severity of a damage; Damage.Level holds the number.
    /// </summary>
    public enum DamageLevel
    {
        None = 0,
        Warning = 1,
        Critical = 2
    }
}
