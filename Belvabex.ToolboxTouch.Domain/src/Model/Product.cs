using System;
using System.ComponentModel.DataAnnotations;
using Belvabex.ToolboxTouch.Domain.Validation;
using System.ComponentModel.DataAnnotations.Schema;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	/// <summary>
	/// Confirmed product stored locally; the three reference ids must each point to an existing
	/// entry.
	/// </summary>
	public class Product : ValidatableBindableBase
    {
		/// <summary>
		/// Backing fields go through SetProperty so bound views are told of changes.
		/// </summary>
		private int _sizeId;
		private int _brandId;
		private int _patternId;

		/// <summary>
		/// OTD is a double here but a decimal in ProductPending, so copying between them needs a
		/// conversion.
		/// </summary>
		private double? _OTD;
		private int? _NoOfGrooves;

		private string _comment;
		#region Constructor
		public Product()
		{
		}
		#endregion

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		[PrimaryKey]
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the size identifier.
		/// </summary>
		/// <value>The size identifier.</value>
		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public int SizeId
		{
			get { return _sizeId; }
			set { SetProperty(ref _sizeId, value); }
		}

		/// <summary>
		/// Gets or sets the brand identifier.
		/// </summary>
		/// <value>The brand identifier.</value>
		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public int BrandId
		{
			get { return _brandId; }
			set { SetProperty(ref _brandId, value); }
		}

		/// <summary>
		/// Gets or sets the pattern identifier.
		/// </summary>
		/// <value>The pattern identifier.</value>
		[Required(ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		[Range(1, Int32.MaxValue, ErrorMessageResourceType = typeof(ErrorMessagesHelper), ErrorMessageResourceName = nameof(ErrorMessagesHelper.RequiredErrorMessage))]
		public int PatternId
		{
			get { return _patternId; }
			set { SetProperty(ref _patternId, value); }
		}

		/// <summary>
		/// Gets or sets the otd.
		/// </summary>
		/// <value>The otd.</value>
		public double? OTD
		{
			get { return _OTD; }
			set { SetProperty(ref _OTD, value); }
		}
		/// <summary>
		/// Gets or sets the no of grooves.
		/// </summary>
		/// <value>The no of grooves.</value>
		public int? NoOfGrooves
		{
			get { return _NoOfGrooves; }
			set { SetProperty(ref _NoOfGrooves, value); }
		}

		/// <summary>
		/// The SQLite attribute is named in full because the DataAnnotations namespace also defines
		/// MaxLength.
		/// </summary>
		[SQLite.MaxLength(200)]
		public string Comment
		{
			get { return _comment; }
			set { SetProperty(ref _comment, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is deleted.
		/// </summary>
		/// <value><c>true</c> if this instance is deleted; otherwise, <c>false</c>.</value>
		public bool IsDeleted { get; set; }

	}
}
