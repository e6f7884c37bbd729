/*
 * Declares one asynchronous operation that sends a yard check report built from a
 * YardCheckReportRequest and returns a bool.
 */
using Belvabex.ToolboxTouch.Domain.Model.Report;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Services
{
    public interface IReportGenerator
    {
        Task<bool> SendYardCheckReport(YardCheckReportRequest immediateActionReportParameter);
    }
}
