namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Damage list a user works with (User.DamageCategory) and the kind of a damage (Damage.Category).
    /// </summary>
    public enum DamageScreenCategory
    {
        Wear = 1,
        Damage = 2
    }
}
