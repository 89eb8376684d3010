// Stand-in for the LannoDor cloud service (not the real service): starts ServerHost with the command-line settings --urls and --data.
using LannoDor.Server;

var settings = new ConfigurationBuilder().AddCommandLine(args).Build();
var app = await ServerHost.StartAsync(settings["urls"] ?? "http://127.0.0.1:5080", settings["data"] ?? ServerHost.DefaultDataFolder);
Console.WriteLine($"LannoDor server stand-in listening on {ServerHost.BaseAddress(app)}");
await app.WaitForShutdownAsync();
