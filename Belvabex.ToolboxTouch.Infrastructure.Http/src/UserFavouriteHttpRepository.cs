/*
 * Fetches and saves user favourites through the UserFavourite API, using the base class for the
 * HTTP calls. Both methods report any exception to the analytics service, but a failed read
 * rethrows it while a failed upload returns a Result marked as an error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using Belvabex.ToolboxTouch.Domain.Interfaces.Http;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Domain.Utilities;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;

namespace Belvabex.ToolboxTouch.Infrastructure.Http.Repositories
{
    [ExcludeFromCodeCoverage]
    public class UserFavouriteHttpRepository : HttpRepositoryBase, IUserFavouriteHttpRepository
    {
        private readonly IAnalyticsService analyticsService;

        public UserFavouriteHttpRepository(IHttpClient httpClient,IAnalyticsService analyticsService)
        : base(httpClient)
        {
            this.analyticsService = analyticsService;
            // The base URL is built once, from the value ApplicationContext.ApiUrl has when this
            // instance is constructed.
            clientBaseUrl = string.Format(CultureInfo.InvariantCulture, "{0}/api/UserFavourite/", ApplicationContext.ApiUrl);
        }

        public async Task<List<UserFavourite>> GetUserFavourites()
        {
            try
            {
                return await DownloadItems<UserFavourite>("GetUserFavourites");
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        public async Task<Result> UploadUserFavourite(UserFavourite userFavourite)
        {
            try
            {
                return await UploadItems<UserFavourite>(userFavourite, "UploadUserFavourite");
            }
            catch (Exception ex)
            {
                analyticsService.TrackError(ex);
                // Callers learn of upload failures only by checking HasError, since nothing is
                // thrown here.
                return new Result { HasError = true };
            }

        }
    }
}
