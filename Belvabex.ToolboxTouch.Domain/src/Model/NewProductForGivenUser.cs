/*
 * A plain data holder pairing a product id with its name, brand and code.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
	public class NewProductForGivenUser
	{
		public int ProdId { get; set; }
		public string ProductName { get; set; }
		public string BrandName { get; set; }
		public string ProductCode { get; set; }
	}
}
