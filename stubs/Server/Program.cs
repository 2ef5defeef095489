// The web stand-in as a process: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using Microsoft.Extensions.Hosting;

BRIREREL.Server.WebStandIn.Start(args).WaitForShutdown();
