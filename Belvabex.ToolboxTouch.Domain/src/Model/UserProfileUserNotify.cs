/*
 * Contact record for user notification; its UserId is a string, while User uses a Guid. IsSelected
 * is marked Ignore, so selection state stays out of the SQLite table and does not survive a
 * reload.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;
    using Belvabex.ToolboxTouch.Domain.Validation;
    using SQLite;


    public class UserProfileUserNotify : ValidatableBindableBase
    {
        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string UserId { get; set; }

        public bool IsDeleted { get; set; }

        public string UserFullName { get; set; }

        public DateTime LastUpdateDateTime { get; set; }

        [Ignore]
        public bool IsSelected { get; set; }
    }
}
