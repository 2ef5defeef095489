// Stand-in for the outside web servers the app calls (not those servers): one ASP.NET Core app on
// 127.0.0.1. The engine stand-in sends a request for https://<host>/<path> here as /<host>/<path>
// (environment variable BRIREREL_WEB_STANDIN), so each outside host is a route group below.
// Configuration (appsettings.json, environment variables such as Geoip__CountryCode, or
// --Key=Value arguments):
//   Geoip:CountryCode, Geoip:CountryName   the country the geoip endpoint answers
//   Account:File                           where the sign-in stand-in keeps its accounts (Accounts.cs)
//   Feedback:Folder                        where the feedback uploads are kept (Feedback.cs)
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace BRIREREL.Server
{
    public static class WebStandIn
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Starts the server and returns once it listens. Without --urls it listens on
        /// DefaultUrl; "http://127.0.0.1:0" takes a free port (see BaseUrl).
        /// </summary>
        public static WebApplication Start(params string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = System.AppContext.BaseDirectory,
            });
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls(DefaultUrl);
            var app = builder.Build();
            MapFlight(app.MapGroup("/flight.example"), app.Configuration);
            Accounts.Map(app.MapGroup("/account-api.example"), app.Configuration);
            Services.MapApi(app.MapGroup("/api.example"), app.Environment.ContentRootPath);
            Services.MapGames(app.MapGroup("/games.example"));
            Firmware.MapActivation(app.MapGroup("/activation.example"));
            Firmware.MapFirmware(app.MapGroup("/flight.example"), app.Environment.ContentRootPath);
            Feedback.Map(app.MapGroup("/feedback.example"), app.Configuration);
            Firmware.MapReleases(app.MapGroup("/firmware-service.example"), app.Environment.ContentRootPath, "/getfile/getallfile", "/getfile/download", "/getfile/firmware");
            app.Start();
            return app;
        }

        /// <summary>The address the started server listens on, e.g. http://127.0.0.1:41234.</summary>
        public static string BaseUrl(this WebApplication app)
        {
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        /// <summary>flight.example: the geoip answer (the app's country code and reachability probe).</summary>
        private static void MapFlight(RouteGroupBuilder flight, IConfiguration config)
        {
            flight.MapGet("/api/v2/geocoder_service/geoip", () => Results.Json(new
            {
                status = 0,
                msg = "success",
                result = new
                {
                    country_code = config["Geoip:CountryCode"],
                    country_name = config["Geoip:CountryName"],
                },
            }));
        }
    }
}
