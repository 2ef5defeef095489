// Stand-in for feedback.example (not that server): the feedback page's upload of the app's log
// (BaseWebViewController.UploadFeedbackLogFileToServer, a multipart form: dataSource, paramsData
// with the user's token and the order, orderFiles). Each upload is kept in a folder of its own under
// Feedback:Folder (default: brirerel-feedback in the temporary folder): form.json and the file.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

namespace BRIREREL.Server
{
    internal static class Feedback
    {
        public static void Map(RouteGroupBuilder feedback, IConfiguration config)
        {
            feedback.MapPost("/feedback/upload/order", async (HttpRequest request) =>
            {
                if (!request.HasFormContentType) return Results.Json(new { success = false }, statusCode: 400);
                var form = await request.ReadFormAsync();
                var folder = Path.Combine(config["Feedback:Folder"] ?? Path.Combine(Path.GetTempPath(), "brirerel-feedback"),
                    DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "form.json"), JsonSerializer.Serialize(form.ToDictionary(f => f.Key, f => f.Value.ToString())));
                foreach (var file in form.Files)
                {
                    using var stream = File.Create(Path.Combine(folder, Path.GetFileName(file.FileName)));
                    await file.CopyToAsync(stream);
                }
                return Results.Json(new { success = true });
            });
        }
    }
}
