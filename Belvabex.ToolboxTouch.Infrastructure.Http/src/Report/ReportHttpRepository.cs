/*
 * Posts a yard check report as JSON to the UntrackedInspection API and returns the server's
 * boolean reply; any failure along the way goes to the analytics service and comes back as false.
 */
using Belvabex.ToolboxTouch.Domain.Interfaces.Http.Report;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model.Report;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories.Report
{
    public class ReportHttpRepository : HttpRepositoryBase, IReportHttpRepository
    {
        private readonly IAnalyticsService analyticsService;

        public ReportHttpRepository(IHttpClient client, IAnalyticsService analyticsService)
            : base(client)
        {
            this.analyticsService = analyticsService;
        }

        public async Task<bool> SendYardCheckReport(YardCheckReportRequest immediateActionReportParameter)
        {
            // Set on each call from ApplicationContext.ApiUrl, so the address uses its value at
            // send time; this overwrites the clientBaseUrl field held by the base class.
            clientBaseUrl = $"{ApplicationContext.ApiUrl}/api/UntrackedInspection/";
            var methodName = "SendMobileYardCheckReport";
            try
            {
                // Uses the default client, not the login one.
                var client = httpClient.GetHttpClient();

                var request = new HttpRequestMessage(HttpMethod.Post, clientBaseUrl + methodName)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(immediateActionReportParameter),
                        Encoding.UTF8, "application/json")
                };
                HttpResponseMessage response = await client.SendAsync(request);
                // A non-success status throws here and lands in the catch below, instead of being
                // read as a bool.
                response.EnsureSuccessStatusCode();
                bool returnItem;
                returnItem = await response.Content.ReadAsAsync<bool>();
                return returnItem;
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                // A caller cannot tell a false reply from the server apart from a failed request.
                return false;
            }
        }
    }
}
