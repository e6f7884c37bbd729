using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Membership of a retread pattern in a retread pattern group.
    /// </summary>
    public class RetreadPatternGroupPattern : ValidatableBindableBase, IHasId, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int RetreadPatternGroupId { get; set; }
        public int RetreadPatternId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
