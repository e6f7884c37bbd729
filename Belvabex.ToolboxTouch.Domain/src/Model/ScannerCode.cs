using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A scanned tyre tag: its hexadecimal code and the decimal company, item and serial codes decoded from it.
    /// </summary>
    public class ScannerCode : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(50)]
        public string HexadecimalCode { get; set; }
        public long CompanyCodeDecimalCode { get; set; }
        public int ItemCodeDecimalCode { get; set; }
        public long SerialNumberDecimalCode { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
