// Stand-in for the publisher's content service: the titles each account holds, their groups and covers are read from
// library.json in the data folder on every request, and a title's package is zipped on the fly from
// data/publications/<bookId>/. Not the real service.
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ContentServer
{
    /// <summary>
    /// The publication endpoints: the account's titles with groups, a title's package, and the token refresh.
    /// </summary>
    public static class PublicationApi
    {
        /// <summary>
        /// Maps the publication endpoints over the data folder.
        /// </summary>
        public static void Map(WebApplication app, string dataDir)
        {
            app.MapPost("/api/publications", (HttpRequest http) => List(dataDir, AccountApi.BearerToken(http)));
            app.MapGet("/api/publications/{bookId:int}/package", (HttpRequest http, int bookId) => Package(dataDir, AccountApi.BearerToken(http), bookId));
            // Sessions of the stand-in do not age, so a refresh confirms the session and hands back the same token.
            app.MapPost("/api/refreshtoken", (HttpRequest http) =>
            {
                string token = AccountApi.BearerToken(http);
                return AccountApi.EmailForToken(token) == null ? AccountApi.Error(401, "The session is not valid.") : Results.Json(new { token });
            });
        }

        /// <summary>
        /// The account's titles in the order library.json holds them, each with its holding (group, loan flag, days
        /// remaining), its country and its package size, and the groups those titles belong to.
        /// </summary>
        private static IResult List(string dataDir, string token)
        {
            string email = AccountApi.EmailForToken(token);
            if (email == null)
            {
                return AccountApi.Error(401, "The session is not valid.");
            }
            JsonNode library = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "library.json")));
            string country = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "accounts.json"))).AsArray()
                .FirstOrDefault(a => Same((string)a["email"], email))?["country"]?.GetValue<string>();
            var titles = new JsonArray();
            var groupIds = new HashSet<int>();
            foreach (JsonNode holding in library["holdings"].AsArray().Where(h => Same((string)h["email"], email)))
            {
                int bookId = (int)holding["bookId"];
                JsonNode title = library["titles"].AsArray().FirstOrDefault(t => (int)t["bookId"] == bookId);
                if (title == null)
                {
                    continue;
                }
                int groupId = (int)holding["groupID"];
                JsonNode group = library["groups"].AsArray().FirstOrDefault(g => (int)g["groupID"] == groupId);
                JsonObject item = title.DeepClone().AsObject();
                item["isLoan"] = (bool)holding["isLoan"];
                item["daysRemaining"] = (int)holding["daysRemaining"];
                item["countryCode"] = country;
                item["size"] = BuildPackage(dataDir, bookId)?.Length ?? 0;
                item["group"] = new JsonObject { ["groupID"] = group == null ? 0 : groupId, ["groupName"] = (string)group?["groupName"] };
                titles.Add(item);
                if (group != null)
                {
                    groupIds.Add(groupId);
                }
            }
            var groups = new JsonArray(library["groups"].AsArray().Where(g => groupIds.Contains((int)g["groupID"])).Select(g => g.DeepClone()).ToArray());
            return Results.Json(new JsonObject { ["titles"] = titles, ["groups"] = groups });
        }

        /// <summary>
        /// The title's package as a zip of the top-level files of its folder, for an account that holds the title and
        /// whose loan of it, if a loan, has not expired.
        /// </summary>
        private static IResult Package(string dataDir, string token, int bookId)
        {
            string email = AccountApi.EmailForToken(token);
            if (email == null)
            {
                return AccountApi.Error(401, "The session is not valid.");
            }
            JsonNode library = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "library.json")));
            JsonNode holding = library["holdings"].AsArray().FirstOrDefault(h => Same((string)h["email"], email) && (int)h["bookId"] == bookId);
            if (holding != null && (int)holding["daysRemaining"] < 0)
            {
                return AccountApi.Error(403, "The loan of this title has expired.");
            }
            byte[] zip = holding != null ? BuildPackage(dataDir, bookId) : null;
            return zip == null ? AccountApi.Error(404, "No such title for this account.") : Results.File(zip, "application/zip", bookId + ".zip");
        }

        private static byte[] BuildPackage(string dataDir, int bookId)
        {
            string folder = Path.Combine(dataDir, "publications", bookId.ToString());
            if (!Directory.Exists(folder))
            {
                return null;
            }
            using var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
                {
                    ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(file));
                    // A fixed time keeps the package, and so its size, the same from one build to the next.
                    entry.LastWriteTime = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using Stream target = entry.Open();
                    using FileStream source = File.OpenRead(file);
                    source.CopyTo(target);
                }
            }
            return stream.ToArray();
        }

        private static bool Same(string email, string other)
        {
            return string.Equals(email, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
