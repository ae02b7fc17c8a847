// Stand-in for the game's online score server (www.scores.example/mw/*.php), answering from memory.
// The game reaches it as an HTTP proxy (http_proxy), so requests come in absolute form
// ("GET http://www.scores.example/mw/... HTTP/1.1"); Kestrel maps such targets to Path,
// and the routes below match on the path whatever the host.
//
// Start: dotnet run --project stubs/ScoreServer -- --urls http://127.0.0.1:5080
// In-process (tests): WebApplication app = ScoreServerApp.Create(new[] { "--urls", "http://127.0.0.1:0" });
// app.Start() (Microsoft.Extensions.Hosting); the bound address is app.Urls.First(); end with app.StopAsync().

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ScoreServer
{
    public static class ScoreServerApp
    {
        private const string Success = "success";
        private const string Failure = "failure";

        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        // Builds the app with its routes and a fresh, empty ScoreStore (reachable as app.Services.GetService<ScoreStore>()).
        public static WebApplication Create(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args ?? new string[0]);
            builder.Services.AddSingleton<ScoreStore>();
            // Quiet per-request logging, as the ASP.NET templates do through appsettings.json.
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();
            ScoreStore store = app.Services.GetRequiredService<ScoreStore>();

            app.MapGet("/mw/createuser.php", (HttpContext context) =>
            {
                return Text(store.CreateUser(Query(context, "username"), Query(context, "password")));
            });

            app.MapGet("/mw/loginuser.php", (HttpContext context) =>
            {
                return Text(store.Login(Query(context, "username"), Query(context, "password")) ? Success : Failure);
            });

            app.MapGet("/mw/gethiscore.php", (HttpContext context) =>
            {
                return Text(store.GetHighScore(Query(context, "level")).ToString(CultureInfo.InvariantCulture));
            });

            app.MapGet("/mw/getscores.php", (HttpContext context) =>
            {
                return Results.Json(store.GetScores(Query(context, "level"))
                    .Select(entry => new { userName = entry.UserName, score = entry.Score }));
            });

            app.MapGet("/mw/postscore.php", (HttpContext context) =>
            {
                string userName = Query(context, "username");
                string level = Query(context, "level");
                int score;
                if (!store.Login(userName, Query(context, "password"))
                    || string.IsNullOrEmpty(level)
                    || !int.TryParse(Query(context, "score"), NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
                {
                    return Text(Failure);
                }
                store.PostScore(level, userName, score);
                return Text(Success);
            });

            app.MapGet("/mw/levelexists.php", (HttpContext context) =>
            {
                return Results.Json(new
                {
                    md5 = store.LevelMd5Exists(Query(context, "md5")),
                    name = store.LevelNameExists(Query(context, "name"))
                });
            });

            // Cast so the IResult is written (a bare HttpContext => Task lambda would bind as a RequestDelegate).
            app.MapPost("/mw/uploadlevel.php", (Func<HttpContext, Task<IResult>>)(context => UploadLevel(context, store)));

            return app;
        }

        private static async Task<IResult> UploadLevel(HttpContext context, ScoreStore store)
        {
            if (!context.Request.HasFormContentType)
            {
                return Text(Failure);
            }

            IFormCollection form = await context.Request.ReadFormAsync();

            string userName = Field(form, "username");
            string md5 = Field(form, "md5");
            string name = Field(form, "name");
            string levelXml = Field(form, "level");
            if (!store.Login(userName, Field(form, "password"))
                || string.IsNullOrEmpty(md5) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(levelXml))
            {
                return Text(Failure);
            }

            store.AddLevel(new SharedLevel
            {
                UserName = userName,
                Md5 = md5,
                Name = name,
                LevelXml = levelXml,
                Thumbnail = await Thumbnail(form)
            });
            return Text(Success);
        }

        // The thumbnail comes as a file part; null when absent.
        private static async Task<byte[]> Thumbnail(IFormCollection form)
        {
            IFormFile file = form.Files.GetFile("thumbnail");
            if (file == null)
            {
                return null;
            }
            using (MemoryStream buffer = new MemoryStream())
            {
                await file.CopyToAsync(buffer);
                return buffer.ToArray();
            }
        }

        private static string Query(HttpContext context, string key)
        {
            return context.Request.Query.ContainsKey(key) ? context.Request.Query[key].ToString() : null;
        }

        private static string Field(IFormCollection form, string key)
        {
            return form.ContainsKey(key) ? form[key].ToString() : null;
        }

        private static IResult Text(string body)
        {
            return Results.Text(body, "text/plain; charset=utf-8");
        }
    }
}
