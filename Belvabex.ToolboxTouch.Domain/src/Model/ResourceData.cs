/*
 * A localized string row: a resource key and value for one culture code, with an auto-incremented
 * SQLite Id.
 */
using System;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
namespace Belvabex.ToolboxTouch.Domain.Model
{
	public class ResourceData : ValidatableBindableBase,IHasId
	{
		public ResourceData()
		{
		}

		#region IHasId implementation

		[PrimaryKey, AutoIncrement]
		public int Id
		{
			get;
			set;
		}

		#endregion


		public string ResourceKey { get; set; }
		public string ResourceValue { get; set; }
		public string CultureCode { get; set; }

		/// <summary>
		/// Ignore keeps LastDownload out of the SQLite table, so it is never stored.
		/// </summary>
		[Ignore]
		public DateTime LastDownload { get; set; }
	}
}
