// Stand-in for firmware-service.example (not that server), which the upgrade test tool (an inner
// tool) asks: getfile/getallfile (the release list), getfile/download (a release's config XML),
// getfile/firmware (a module file, by the headers product_id, product_version and filename). Each
// answers from Data/firmware/<product_id>/: list.json, <version>/release.cfg and the module files
// beside it. The app's signature fields are not checked.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace BRIREREL.Server
{
    public static class FirmwareService
    {
        public static void Map(RouteGroupBuilder service, string contentRoot)
        {
            var root = Path.Combine(contentRoot, "Data", "firmware");
            service.MapPost("/getfile/getallfile", async (HttpRequest request) =>
                Answer(root, "application/json", (await request.ReadFormAsync())["product_id"], "list.json"));
            service.MapPost("/getfile/download", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return Answer(root, "text/xml", form["product_id"], form["product_version"], "release.cfg");
            });
            service.MapGet("/getfile/firmware", (HttpRequest request) =>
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
