/*
 * Contract for reading an ErrorTracking record by a string key and for writing a plain string
 * value under that key.
 */
namespace Belvabex.ToolboxTouch.Domain.Interfaces.SqlLite;

using Belvabex.ToolboxTouch.Domain.Model.Logging;
using System.Threading.Tasks;

public interface IErrorTrackingRepository
{
    Task<ErrorTracking> GetErrorTrackingForKey(string key);

    Task SetErrorTrackingForKey(string key, string value);
}
