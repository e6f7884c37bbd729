// Stands in for the company web API: `dotnet run --project stubs/Server --urls http://127.0.0.1:PORT [--seed file]`.
using System;
using System.Linq;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var seedAt = Array.IndexOf(args, "--seed");
            var seed = seedAt >= 0 && seedAt + 1 < args.Length ? args[seedAt + 1] : ServerHost.DefaultSeedFile;
            var rest = seedAt >= 0 ? args.Where((a, i) => i != seedAt && i != seedAt + 1).ToArray() : args;
            var app = ServerHost.Build(args.Any(a => a.StartsWith("--urls")) ? null : "http://127.0.0.1:5080", DataStore.Load(seed), rest);
            app.Run();
        }
    }
}
