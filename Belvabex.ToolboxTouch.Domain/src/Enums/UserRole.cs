/*
 * User roles numbered 0 to 16. None is 0, so an unset role field, which defaults to zero, reads as
 * None and not as any real role.
 */
namespace Belvabex.ToolboxTouch.Domain.Enums
{
    public enum UserRole
    {
        None = 0,
        Admin = 1,
        AdminLanguages = 2,
        AdminPatternsProductsOnly = 3,
        Dealer = 4,
        DealerAuditor = 5,
        ExternalUserWithYardCheck = 6,
        FEAdmin = 7,
        FEPowerUser = 8,
        FEUser = 9,
        FleetUser = 10,
        RegionalAdmin = 11,
        RegionalAdminPlus = 12,
        TireInspector = 13,
        User = 14,
        UserWithYardCheck = 15,
        Viewer = 16
    }
}
