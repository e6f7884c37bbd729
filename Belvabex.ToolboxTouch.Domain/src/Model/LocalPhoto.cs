/*
 * Records a photo kept on the device and attaches it to a row of any table, with update and
 * profile-photo flags. SQLite assigns Id, and ImagePath changes go through SetProperty.
 */
using System;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class LocalPhoto : ValidatableBindableBase
    {
        [PrimaryKey,AutoIncrement]
        public int Id { get; set; }
		/// <summary>
		/// TableName and RowId together locate the owning row, so no typed foreign key ties a photo
		/// to one model.
		/// </summary>
		public string TableName { get; set; }
		public int RowId { get; set; }

		private string _imagePath = string.Empty;
		public string ImagePath
		{
			get => _imagePath;
			set => SetProperty(ref _imagePath, value);
		}
		public DateTime CreateDateTime { get; set; }
		public string FileName { get; set; }
		public bool IsUpdated { get; set; }
        public bool IsProfilePhoto { get; set; }
	}

}
