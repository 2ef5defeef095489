// Stand-ins for the app's own web services (not those services), on the accounts of Accounts.cs:
//   api.example     growth scores (api/v2/user/score: PUT stores, GET reads, DELETE clears; cover true
//                   replaces a score, false adds to it), ranks computed from them (api/v2/rank/user,
//                   rank/top_rank), and the bulletins of Data/bulletins.json (api/cloudcontrol/config,
//                   the namespaces the request asks for)
//   games.example   the questionnaire (api/research: GET whether the Token header's user answered the
//                   slug, POST keeps the answer)
// The user is the one the token header names; an unknown token is refused (HTTP 401).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace BRIREREL.Server
{
    public static class Services
    {
        private const int TopRanks = 100;

        public static void MapApi(RouteGroupBuilder api, string contentRoot)
        {
            api.MapPost("/api/cloudcontrol/config", async (HttpRequest request) =>
            {
                var asked = (await JsonNode.ParseAsync(request.Body))?["namespaces"]?.AsArray();
                var all = JsonNode.Parse(File.ReadAllText(Path.Combine(contentRoot, "Data", "bulletins.json"))).AsObject();
                var data = new JsonObject();
                foreach (var name in asked ?? new JsonArray())
                {
                    var ns = (string)name;
                    if (all.ContainsKey(ns)) data[ns] = all[ns].DeepClone();
                }
                return Results.Json(new JsonObject { ["result"] = new JsonObject { ["code"] = 0, ["message"] = "success" }, ["data"] = data });
            });

            var v2 = api.MapGroup("/api/v2");
            v2.MapPut("/user/score", async (HttpRequest request) =>
            {
                var body = await JsonNode.ParseAsync(request.Body);
                return Growth(request, account =>
                {
                    foreach (var item in body["items"].AsArray())
                    {
                        var type = (string)item["scoreType"];
                        long score = (long)item["score"];
                        account.Scores.TryGetValue(type, out var old);
                        account.Scores[type] = (bool)item["cover"] ? score : old + score;
                    }
                    return Scores(account);
                });
            });
            v2.MapGet("/user/score", (HttpRequest request) => Growth(request, Scores));
            v2.MapDelete("/user/score", (HttpRequest request) => Growth(request, account =>
            {
                account.Scores.Clear();
                return Scores(account);
            }));
            v2.MapGet("/rank/user", (HttpRequest request, string scoreType) => Growth(request, account => new
            {
                scoreType,
                account = Name(account),
                country = account.CountryCode.ToLowerInvariant(),
                rank = Rank(account, scoreType),
            }));
            v2.MapGet("/rank/top_rank", (HttpRequest request, string scoreType) => Growth(request, account => new
            {
                userRank = Rank(account, scoreType),
                scoreType,
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ranks = Accounts.All.Where(a => a.Scores.ContainsKey(scoreType))
                    .OrderBy(a => Rank(a, scoreType)).Take(TopRanks)
                    .Select(a => new { account = Name(a), country = a.CountryCode.ToLowerInvariant(), rank = Rank(a, scoreType), score = a.Scores[scoreType] })
                    .ToList(),
            }));
        }

        public static void MapGames(RouteGroupBuilder games)
        {
            games.MapGet("/api/research", (HttpRequest request, string slug) => Research(request, account => account.Research.ContainsKey(slug)));
            games.MapPost("/api/research", async (HttpRequest request) =>
            {
                var body = await JsonNode.ParseAsync(request.Body);
                return Research(request, account =>
                {
                    account.Research[(string)body["slug"]] = body["rm_questionnaire"]?.ToJsonString();
                    return true;
                });
            });
        }

        /// <summary>A growth reply, {result, data}, for the token header's account.</summary>
        private static IResult Growth(HttpRequest request, Func<Account, object> data)
        {
            lock (Accounts.Lock)
            {
                var account = Accounts.ByToken(request.Headers["token"]);
                if (account == null)
                    return Results.Json(new { result = new { code = 401, message = "invalid token" } }, statusCode: 401);
                var reply = data(account);
                Accounts.Save();
                return Results.Json(new { result = new { code = 0, message = "success" }, data = reply });
            }
        }

        private static IResult Research(HttpRequest request, Func<Account, bool> answered)
        {
            lock (Accounts.Lock)
            {
                var account = Accounts.ByToken(request.Headers["Token"]);
                if (account == null) return Results.Json(new { message = "invalid token" }, statusCode: 401);
                var reply = new { research = new { answered_status = answered(account) } };
                Accounts.Save();
                return Results.Json(reply);
            }
        }

        private static object Scores(Account account)
        {
            return account.Scores.Select(p => new { scoreType = p.Key, score = p.Value }).ToList();
        }

        /// <summary>1 + the number of accounts with a higher score (ties share a rank); 0 without a score.</summary>
        private static long Rank(Account account, string scoreType)
        {
            if (!account.Scores.TryGetValue(scoreType, out var score)) return 0;
            return 1 + Accounts.All.Count(a => a.Scores.TryGetValue(scoreType, out var other) && other > score);
        }

        private static string Name(Account account)
        {
            return string.IsNullOrEmpty(account.NickName) ? account.Email ?? account.Phone : account.NickName;
        }
    }
}
