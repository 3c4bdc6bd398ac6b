// Stand-in for the publisher's account and content service: a small server for this machine's development and tests,
// not the real service. Start: dotnet run --project stubs/ContentServer -- --urls http://127.0.0.1:5088 [--data <folder>]
using ContentServer;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls("http://127.0.0.1:5088");
}
// --data names the folder holding accounts.json (and the state the server writes); by default the project's data folder.
string dataDir = builder.Configuration["data"] ?? FindDataDir(AppContext.BaseDirectory);
var app = builder.Build();
AccountApi.Map(app, dataDir);
PublicationApi.Map(app, dataDir);
app.Run();

// Walks up from the build output to the project folder's data folder.
static string FindDataDir(string start)
{
    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
    {
        string candidate = Path.Combine(dir.FullName, "data");
        if (File.Exists(Path.Combine(candidate, "accounts.json")))
        {
            return candidate;
        }
    }
    throw new DirectoryNotFoundException("No data folder with accounts.json; pass --data <folder>.");
}
