/*
 * A plain data holder linking a new tire product id to company and item codes, plus a deleted
 * flag.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
	public class NewTireProductCompanyItem
	{
		public int Id { get; set; }
		public int NewTireProductId { get; set; }
		public string CompanyCode { get; set; }
		public string CompanyCodeItemCode { get; set; }
		public string ItemCode { get; set; }
		public bool IsDeleted { get; set; }
	}
}
