// Stand-ins for the activation and firmware servers (not those servers):
//   activation.example   robot activation (api/v3/security/activation) and gamepad activation (verify):
//                        activation is a licence, and this stand-in refuses every request, in the
//                        shape the app reads (the robot's {"status","message"}, the gamepad's
//                        {"status","status_msg",...}), whatever the request holds
//   flight.example       loadconfig/geturl names the firmware endpoints: allfile (the release list),
//                        config (a release's config XML), download (a module file, by headers); each
//                        answers from Data/firmware/<product_id>/: list.json,
//                        <version>/release.cfg and the module files beside it
//   firmware-service.example  the upgrade test tool's (an inner tool's) same three: getfile/getallfile,
//                        getfile/download (the config XML), getfile/firmware (a module file)
// The app's signature fields are not checked: the stand-in answers what its data holds.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace BRIREREL.Server
{
    public static class Firmware
    {
        public static void MapActivation(RouteGroupBuilder activation)
        {
            activation.MapPost("/api/v3/security/activation", () => Results.Json(new { status = "1105", message = "activation refused" }));
            activation.MapPost("/verify", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Results.Json(new
                {
                    status = 403,
                    status_msg = "activation refused",
                    date = form["date"].ToString(),
                    os = form["os"].ToString(),
                    appVersion = form["appVersion"].ToString(),
                    appName = form["appName"].ToString(),
                    item = new object[0],
                });
            });
        }

        public static void MapFirmware(RouteGroupBuilder flight, string contentRoot)
        {
            const string loadconfig = "https://flight.example/loadconfig/";
            flight.MapPost("/loadconfig/geturl", () => Results.Json(new
            {
                apis = new { allfile = loadconfig + "allfile", config = loadconfig + "config", firm = loadconfig + "download" },
            }));
            MapReleases(flight, contentRoot, "/loadconfig/allfile", "/loadconfig/config", "/loadconfig/download");
        }

        /// <summary>The release list, a release's config XML and a module file (by headers), from the data folder.</summary>
        public static void MapReleases(RouteGroupBuilder host, string contentRoot, string list, string config, string file)
        {
            var root = Path.Combine(contentRoot, "Data", "firmware");
            host.MapPost(list, async (HttpRequest request) =>
                Answer(root, "application/json", (await request.ReadFormAsync())["product_id"], "list.json"));
            host.MapPost(config, async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Answer(root, "text/xml", form["product_id"], form["product_version"], "release.cfg");
            });
            host.MapGet(file, (HttpRequest request) =>
                Answer(root, "application/octet-stream", request.Headers["product_id"], request.Headers["product_version"], request.Headers["filename"]));
        }

        /// <summary>The data file at root/parts (each part a plain name), or 404.</summary>
        private static IResult Answer(string root, string contentType, params string[] parts)
        {
            var path = root;
            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part) || part != Path.GetFileName(part) || part == "..") return Results.NotFound();
                path = Path.Combine(path, part);
            }
            return File.Exists(path) ? Results.File(path, contentType, enableRangeProcessing: true) : Results.NotFound();
        }
    }
}
