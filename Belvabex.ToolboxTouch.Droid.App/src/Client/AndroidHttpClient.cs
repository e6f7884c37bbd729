using System;
using System.Net.Http;
using System.Net.Http.Headers;

using Belvabex.ToolboxTouch.Domain.Data;
using Belvabex.ToolboxTouch.Domain.Interfaces.Services;
using Belvabex.ToolboxTouch.Domain.Model;
using Belvabex.ToolboxTouch.Infrastructure.Http.Client;

using DomainApplicationContext = Belvabex.ToolboxTouch.Domain.Utilities.ApplicationContext;

namespace Belvabex.ToolboxTouch.Droid.App.Client
{
	/// <summary>
	/// Hands every HTTP repository a new HttpClient, because callers add default headers to it and
	/// some dispose it. The base address is the ApiUrl read from appsettings.json; the repositories
	/// build absolute URLs from the same value. Every client except the login one carries the
	/// session token the login stored (the user saved under "AuthenticationCookie") as a bearer
	/// token.
	/// </summary>
	public class AndroidHttpClient : IHttpClient
	{
		readonly ISessionService sessionService;

		public AndroidHttpClient(ISessionService sessionService)
		{
			this.sessionService = sessionService;
		}

		public HttpClient GetHttpClient(bool forLogin = false)
		{
			var client = new HttpClient();
			client.Timeout = TimeSpan.FromMinutes(5);

			if (Uri.TryCreate(DomainApplicationContext.ApiUrl, UriKind.Absolute, out var baseAddress))
			{
				client.BaseAddress = baseAddress;
			}

			if (!forLogin)
			{
				var token = GetSessionToken();
				if (!string.IsNullOrEmpty(token))
				{
					client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
				}
			}

			return client;
		}

		/// <summary>
		/// The device token of the signed-in user, or null when nobody is signed in. The login puts the
		/// user in the session ("AccountService_UserInfo") before its first authorised call, and the
		/// authentication ticket only after it.
		/// </summary>
		string GetSessionToken()
		{
			foreach (var key in new[] { Constants.SessionKey.PrimaryUserAuthenticationTicket, "AccountService_UserInfo" })
			{
				if (sessionService.ContainsKey<User>(key))
				{
					return sessionService.Get<User>(key).Result?.DeviceToken;
				}
			}

			return null;
		}
	}
}
