/*
 * Stores one row per module with its name, description and last download time, keyed by an Id that
 * is not auto-incremented, so callers must set it.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	public class DataRefreshLog : ValidatableBindableBase
	{
        [PrimaryKey]
        public int Id { get; set; }
		[MaxLength(50)]
		public string ModuleName { get; set; }
        public string ModuleDescription { get; set; }

        public DateTime LastDownload { get; set; } 
	}
}
