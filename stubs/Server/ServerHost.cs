// Stands in for the company web API: starts the service on the framework's own web server (Kestrel), bound to
// a loopback URL, over a DataStore seeded from one data file. Used by Program (dotnet run) and by tests in-process.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    public sealed class ServerHost : IAsyncDisposable
    {
        private readonly WebApplication app;

        private ServerHost(WebApplication app, DataStore store, string baseUrl)
        {
            this.app = app;
            Store = store;
            BaseUrl = baseUrl;
        }

        /// <summary>The address the service listens on, without a trailing slash (the app's ApiUrl).</summary>
        public string BaseUrl { get; }

        /// <summary>The data the service answers from and keeps uploads in.</summary>
        public DataStore Store { get; }

        /// <summary>The seed file next to the assembly (seed.json).</summary>
        public static string DefaultSeedFile => Path.Combine(AppContext.BaseDirectory, "seed.json");

        /// <summary>
        /// Builds the service over <paramref name="store"/>. <paramref name="url"/> e.g. "http://127.0.0.1:5080" (port 0
        /// picks a free port); null leaves the address to the arguments (--urls).
        /// </summary>
        public static WebApplication Build(string url, DataStore store, string[] args = null)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = args ?? Array.Empty<string>(), ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (url != null) builder.WebHost.UseUrls(url);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.Map("/api/{**path}", http => Api.Handle(http, store));
            return app;
        }

        /// <summary>
        /// Starts the service on <paramref name="url"/> (default http://127.0.0.1:0, a free port) and returns once it
        /// listens. <paramref name="seedFile"/> defaults to seed.json beside the assembly.
        /// </summary>
        public static async Task<ServerHost> StartAsync(string url = "http://127.0.0.1:0", string seedFile = null)
        {
            var store = DataStore.Load(seedFile ?? DefaultSeedFile);
            var app = Build(url, store);
            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new ServerHost(app, store, address.Replace("[::]", "127.0.0.1").TrimEnd('/'));
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
