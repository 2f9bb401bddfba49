// PortalServer: a working replacement (stand-in) of the video portal's web service, written from the
// client's requests (DataManager). Start-up and options; the requests are answered in Portal.cs.
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
var cfg = builder.Configuration;
string Opt(string arg, string env) => cfg[arg] ?? Environment.GetEnvironmentVariable(env);

if (string.IsNullOrEmpty(cfg["urls"]))
	builder.WebHost.UseUrls("http://127.0.0.1:" + (Opt("port", "PORTAL_PORT") ?? "5000"));
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Services.Configure<FormOptions>(f => f.MultipartBodyLengthLimit = long.MaxValue);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

var portal = new Portal(
	Opt("seed", "PORTAL_SEED") ?? Path.Combine(AppContext.BaseDirectory, "seed.json"),
	Opt("files", "PORTAL_FILES") ?? Path.Combine(Path.GetTempPath(), "PortalServer-" + Environment.ProcessId),
	Opt("android-version", "PORTAL_ANDROID_VERSION"));

var app = builder.Build();
app.Run(portal.Handle);
app.Run();
