// Stands in for the back-end server (which can't be had here). Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT
welbeTra.Stubs.Server.ServerApp.Build(args).Run();
