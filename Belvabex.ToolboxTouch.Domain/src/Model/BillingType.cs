using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Localised billing type rows; Name is capped at 50 characters and LanguageCode at 20 by
    /// SQLite-net.
    /// </summary>
    public class BillingType
    {
        /// <summary>
        /// The primary key id based on "Value" of the namespace BillingTypes on CodeNamespaces
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The value for the billing type to be displayed in the UI
        /// </summary>
        [MaxLength(50)]
        public string Name { get; set; }
        
        /// <summary>
        /// Language code for multi-language support
        /// </summary>
        [MaxLength(20)]
        public string LanguageCode { get; set; }
    }
}
