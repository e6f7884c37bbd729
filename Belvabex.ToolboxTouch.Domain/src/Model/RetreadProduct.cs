using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A retread product: size, brand and pattern, with its original tread depth and groove count.
    /// </summary>
    public class RetreadProduct : Product, IHasId
    {
        public RetreadProduct()
        {
        }

        /// <summary>
        /// A new product with the id reserved for it.
        /// </summary>
        public RetreadProduct(int id)
        {
            Id = id;
        }
    }
}
