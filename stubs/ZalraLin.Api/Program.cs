// Stands in for the ZalraLin backend (not to be had): runs the API stand-in until stopped (Ctrl+C).
using System;
using System.Linq;
using ZalraLin.Api;

var url = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault()
    ?? Environment.GetEnvironmentVariable("ASPNETCORE_URLS")
    ?? "http://localhost:5080";

await using var server = await ApiServer.StartAsync(url);
Console.WriteLine($"ZalraLin API stand-in listening on {url} (Ctrl+C to stop)");
await server.WaitForShutdownAsync();
