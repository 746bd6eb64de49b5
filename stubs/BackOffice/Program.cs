// Stand-in for the restaurant's back-office REST service, which cannot be had here.
// Usage: dotnet run --project stubs/BackOffice --urls http://127.0.0.1:5003 [--data PATH]
// (top-level statements cannot sit in a namespace, hence the using.)
using BackOffice;

var dataFile = BackOfficeServer.DataFileFromArgs(args);
var store = Store.Load(dataFile);
var app = BackOfficeServer.Build(store, args);
await app.StartAsync();
Console.WriteLine($"Back-office stand-in \"{store.Name}\" from {dataFile} listening on {string.Join(", ", app.Urls)}");
await app.WaitForShutdownAsync();
