/*
 * Carries a password change: user name, password with its confirmation, and a migration flag.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class ChangePassword
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public bool IsMigrated { get; set; }
    }
}
