namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Values of User.DamageCategory: which damage list the user works with. The numbers are
    /// those of DamageScreenCategory.
    /// </summary>
    public static class UserProfileDamageCategoryModel
    {
        public const byte OnThread = (byte)DamageScreenCategory.Wear;

        public const byte OnRim = (byte)DamageScreenCategory.Damage;
    }
}
