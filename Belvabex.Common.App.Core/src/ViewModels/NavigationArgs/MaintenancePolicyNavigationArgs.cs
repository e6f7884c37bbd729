namespace Belvabex.Common.App.Core.ViewModels.NavigationArgs
{
    /// <summary>
    /// Opens the maintenance policy detail page for the policy row that was tapped.
    /// </summary>
    public class MaintenancePolicyNavigationArgs
    {
        public MaintenancePolicyNavigationArgs(ProfileMaintenancePolicyViewModel profileMaintenancePolicyViewModel)
        {
            ProfileMaintenancePolicyViewModel = profileMaintenancePolicyViewModel;
        }

        public ProfileMaintenancePolicyViewModel ProfileMaintenancePolicyViewModel { get; }
    }
}
