/*
 * A single stored row of version strings, one per platform or app, each up to 50 characters. It
 * takes no part in validation or binding, unlike the other stored models.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// The app versions last seen, one row.
    /// </summary>
    public class Version : IHasId
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(50)]
        public string AndroidVersionNumber { get; set; }
        [MaxLength(50)]
        public string IOSVersionNumber { get; set; }
        [MaxLength(50)]
        public string TTMSIOSVersionNumber { get; set; }
    }
}
