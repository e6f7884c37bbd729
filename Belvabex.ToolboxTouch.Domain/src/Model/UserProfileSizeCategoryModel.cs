/*
 * Plain carrier of a user's id, user name and size-category byte.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;

    public class UserProfileSizeCategoryModel
    {
        public Guid UserId { get; set; }

        public string UserName { get; set; }

        public byte SizeCategory { get; set; }
    }
}
