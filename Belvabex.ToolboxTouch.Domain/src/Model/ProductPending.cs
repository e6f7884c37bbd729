using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using Belvabex.ToolboxTouch.Domain.Validation;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	/// <summary>
	/// Product entry typed in by hand, holding free-text size, brand and pattern beside optional
	/// ids.
	/// </summary>
	public class ProductPending : ValidatableBindableBase, IIsUpdated
	{
		private string _size;
		private string _brand;
		private string _pattern;

		/// <summary>
		/// Decimal keeps typed tread depths exact, unlike the double used by Product.
		/// </summary>
		private decimal? _OTD;
		private int? _NoOfGrooves;

		private string _comment;



		#region Constructor
		/// <summary>
		/// Parameterless constructor is needed so SQLite-net can create rows when reading.
		/// </summary>
		public ProductPending()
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
		/// Gets or sets the size.
		/// </summary>
		/// <value>The size.</value>
		public string Size
		{
			get { return _size; }
			set { SetProperty(ref _size, value); }
		}

		/// <summary>
		/// Gets or sets the size identifier.
		/// </summary>
		/// <value>The size identifier.</value>
		public int? SizeId { get; set; }

		/// <summary>
		/// Gets or sets the brand.
		/// </summary>
		/// <value>The brand.</value>
		public string Brand
		{
			get { return _brand; }
			set { SetProperty(ref _brand, value); }
		}

		/// <summary>
		/// Gets or sets the brand identifier.
		/// </summary>
		/// <value>The brand identifier.</value>
		public int? BrandId { get; set; }

		/// <summary>
		/// Gets or sets the pattern.
		/// </summary>
		/// <value>The pattern.</value>
		public string Pattern
		{
			get { return _pattern; }
			set { SetProperty(ref _pattern, value); }
		}

		/// <summary>
		/// Gets or sets the pattern identifier.
		/// </summary>
		/// <value>The pattern identifier.</value>
		public int? PatternId { get; set; }

		/// <summary>
		/// Gets or sets the otd.
		/// </summary>
		/// <value>The otd.</value>
		public decimal? OTD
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
		/// Gets or sets the load index single.
		/// </summary>
		/// <value>The load index single.</value>
		public int? LoadIndexSingle { get; set; }

		/// <summary>
		/// Gets or sets the load index dual.
		/// </summary>
		/// <value>The load index dual.</value>
		public int? LoadIndexDual { get; set; }

		/// <summary>
		/// Gets or sets the speed symbol.
		/// </summary>
		/// <value>The speed symbol.</value>
		[MaxLength(3)]
		public string SpeedSymbol { get; set; }

		/// <summary>
		/// Gets or sets the product categories.
		/// </summary>
		/// <value>The product categories.</value>
		public string ProductCategories { get; set; }

		/// <summary>
		/// Gets or sets the comments.
		/// </summary>
		/// <value>
		/// The comments.
		/// </value>
		[MaxLength(200)]
		public string Comment
		{
			get { return _comment; }
			set { SetProperty(ref _comment, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is updated.
		/// </summary>
		/// <value><c>true</c> if this instance is updated; otherwise, <c>false</c>.</value>
		public bool IsUpdated { get; set; }
	}
}
