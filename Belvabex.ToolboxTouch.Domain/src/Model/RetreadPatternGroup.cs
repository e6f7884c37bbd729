/*
 * A SQLite row for a named retread pattern group, with a deleted flag and fields for who created
 * and last updated it and when.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	public class RetreadPatternGroup : ValidatableBindableBase
	{
		[PrimaryKey]
		public int Id { get; set; }
		public string Name { get; set; }
		public bool IsDeleted { get; set; }
		public string CreatedBy { get; set; }
		public DateTime CreatedDateTime { get; set; }
		public string LastUpdateBy { get; set; }
		public DateTime LastUpdateDateTime { get; set; }
	}
}
