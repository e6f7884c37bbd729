/*
 * Keeps one string value per key in the ErrorTracking table through the base class's
 * SqlConnection. A read returns null for an unknown key, and a write updates the first row with
 * that key or inserts a new row.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;
using Belvabex.ToolboxTouch.Domain.Model.Logging;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.SqlLite.Logging
{
	public class ErrorTrackingRepository : BaseSqlLiteRepository, IErrorTrackingRepository
	{
		public async Task<ErrorTracking> GetErrorTrackingForKey(string key)
		{
			return await SqlConnection
				.Table<ErrorTracking>()
				.FirstOrDefaultAsync(c => c.Key == key);
		}

		public async Task SetErrorTrackingForKey(string key, string value)
		{
			var errorTracking = await SqlConnection.Table<ErrorTracking>().FirstOrDefaultAsync(e => e.Key == key);
			if (errorTracking != null)
			{
				errorTracking.Value = value;
				await SqlConnection.UpdateAsync(errorTracking);
			}
			else
			{
				await SqlConnection.InsertAsync(
					new ErrorTracking
					{
						Key = key,
						Value = value
					});
			}
		}
	}
}
