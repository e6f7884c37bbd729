/*
 * A SQLite row for a pending product photo, holding a pending flag, image path, file name and who
 * created and last updated it. Every property except Id is set through the base class's
 * SetProperty.
 */
using SQLite;
namespace Belvabex.ToolboxTouch.Domain.Model
{
	public class ProductPendingPhoto : Validation.ValidatableBindableBase
	{
		#region Constructor
		public ProductPendingPhoto()
		{
		}
		#endregion

		/// <summary>
		/// Id is the primary key without AutoIncrement, so it must be set before insert, and it
		/// bypasses SetProperty, unlike the other properties.
		/// </summary>
		[PrimaryKey]
		public int Id { get; set; }

		private bool _isPending;

		public bool IsPending
		{
			get { return _isPending; }
			set { SetProperty(ref _isPending, value); }
		}

		private string _imagePath;
		public string ImagePath
		{
			get { return _imagePath; }
			set { SetProperty(ref _imagePath, value); }
		}

		private string _fileName;
		public string FileName
		{
			get { return _fileName; }
			set { SetProperty(ref _fileName, value); }
		}

		private string _createdBy;

		public string CreatedBy
		{
			get { return _createdBy; }
			set { SetProperty(ref _createdBy, value); }
		}


		private string _updatedBy;

		public string UpdatedBy
		{
			get { return _updatedBy; }
			set { SetProperty(ref _updatedBy, value); }
		}

	}
}
