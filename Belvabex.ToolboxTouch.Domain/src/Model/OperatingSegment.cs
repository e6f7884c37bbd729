using SQLite;
using Belvabex.ToolboxTouch.Domain.Validation;

namespace Belvabex.ToolboxTouch.Domain.Model
{
	/// <summary>
	/// Lookup entry; Id carries no PrimaryKey attribute here, and MaxLength limits only the SQLite
	/// column size.
	/// </summary>
	public class OperatingSegment : ValidatableBindableBase
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
		public int Id { get; set; }
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[MaxLength(50)]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the language code.
		/// </summary>
		/// <value>The language code.</value>
		[MaxLength(20)]
		public string LanguageCode { get; set; }
	}
}
