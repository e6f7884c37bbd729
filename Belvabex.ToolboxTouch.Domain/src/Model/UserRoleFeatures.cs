/*
 * One flat row that joins a role to a feature: the role's id and names, the feature's key and
 * location fields, whether the role is allowed the feature, and separate deletion flags for the
 * feature and for the role-feature link.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    using System;
    using Belvabex.ToolboxTouch.Domain.Validation;
    using Newtonsoft.Json;

    public class UserRoleFeatures : ValidatableBindableBase
    {
        public Guid RoleId { get; set; }

        public string RoleName { get; set; }

        public string LoweredRoleName { get; set; }

        public int FeatureId { get; set; }

        public string Key { get; set; }

        public string Module { get; set; }

        public string SubModule { get; set; }

        public string UIElement { get; set; }

        public bool IsAllowed { get; set; }

        public bool FeatureIsDeleted { get; set; }

        public bool RoleFeatureIsDeleted { get; set; }
      
    }
}
