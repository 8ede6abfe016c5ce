using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace JSON.GTA.Logistics.BRADARIO.Tests
{
    // Starts the server stand-in (stubs/BRADARIOServer, built by the solution) on 127.0.0.1 and points the plug-in at it.
    public sealed class ServerFixture : IDisposable
    {
        private readonly Process server;

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("BRADARIO_SERVER", "127.0.0.1");
            string output = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // The test output folder is expected to be bin/<configuration>/<framework>, so its
            // parent's name, such as Debug, selects the server build of the same configuration.
            // From there, five ".." steps climb to the solution folder.
            string configuration = Path.GetFileName(Path.GetDirectoryName(output));
            string dll = Path.Combine(output, "..", "..", "..", "..", "..", "stubs", "BRADARIOServer", "bin", configuration, "net10.0", "BRADARIOServer.dll");
            server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.GetFullPath(dll) + "\" --Logging:LogLevel:Default=Warning") { UseShellExecute = false });
            // The loop tries up to 100 times, 200 ms apart, about 20 seconds in all. It then
            // throws with the dll path so a missing build shows up.
            for (int i = 0; !IsListening(8082) || !IsListening(80); i++)
            {
                if (i == 100)
                    throw new TimeoutException("the server stand-in did not start: " + dll);
                Thread.Sleep(200);
            }
        }

        private static bool IsListening(int port)
        {
            try
            {
                // A successful connection means the port is listening; the client is closed
                // straight away.
                using (new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill();
        }
    }

    /// <summary>
    /// Through ICollectionFixture, xUnit builds one ServerFixture before the first test marked
    /// [Collection("server")] and disposes it after the last one.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
