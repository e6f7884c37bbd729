/*
 * Declares sending a yard check report request, with the outcome returned as a bool.
 */
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Model.Report;

namespace Belvabex.ToolboxTouch.Domain.Interfaces.Http.Report
{
    public interface IReportHttpRepository
    {
        Task<bool> SendYardCheckReport(YardCheckReportRequest immediateActionReportParameter);
    }
}
