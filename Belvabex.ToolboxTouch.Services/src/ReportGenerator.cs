using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http.Report;
using Belvabex.ToolboxTouch.Domain.Interfaces.Platform;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model.Report;

namespace Belvabex.ToolboxTouch.Services
{
    /// <summary>
    /// Asks the server to build and e-mail a yard check report. The report is made on the server,
    /// so without a network nothing is sent and false is returned.
    /// </summary>
    public class ReportGenerator : IReportGenerator
    {
        private readonly IReportHttpRepository reportHttpRepository;
        private readonly IPlatformService platformService;

        public ReportGenerator(IReportHttpRepository reportHttpRepository, IPlatformService platformService)
        {
            this.reportHttpRepository = reportHttpRepository;
            this.platformService = platformService;
        }

        public async Task<bool> SendYardCheckReport(YardCheckReportRequest immediateActionReportParameter)
        {
            if (immediateActionReportParameter == null || !await platformService.IsConnectedToNetwork())
            {
                return false;
            }
            return await reportHttpRepository.SendYardCheckReport(immediateActionReportParameter);
        }
    }
}
