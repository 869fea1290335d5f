// Stands in for the app's servers (field-service-api and app-backend): starts the backend
// stand-in on the address given with --urls (default http://127.0.0.1:5080) until stopped.
using System;
using System.Threading.Tasks;

namespace SOLVATIA.Backend
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var url = "http://127.0.0.1:5080";
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls")
                    url = args[i + 1];
            }
            var server = await BackendServer.StartAsync(url);
            Console.WriteLine($"Backend listening on {server.BaseUrl} (Ctrl+C to stop)");
            await server.WaitForShutdownAsync();
        }
    }
}
