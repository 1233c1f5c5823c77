/*
 * Starts a GeoNames stub server as a child process on a free loopback port and points
 * GeoNamesClient at it. _StartStandIn climbs from the test output folder to the folder holding
 * Zenterel.sln and runs the newest built GeoNamesStub.dll with dotnet. It blocks until the process
 * prints a line containing "listening". The finally block kills the whole process tree and waits
 * for exit, so the server does not outlive the test.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

using Zenterel.Metadata.GeoNames;
using Zenterel.Models.Media;

namespace Zenterel.Tests.Metadata;

public class GeoNamesClientTests
{
    [Fact]
    public void NearestPlaceComesFromTheLoopbackStandIn()
    {
        int port = FreePort();
        using Process stub = _StartStandIn(port);
        try
        {
            var client = new GeoNamesClient($"http://127.0.0.1:{port}/", "zenterel-test");
            GeoNamesInfo info = client.FindNearby(48.14, 11.58, null, "de");
            Assert.Equal(("München", "DE", "Bavaria"), (info.PlaceName, info.CountryCode, info.AdminName1));
            // DistanceKm must have a value and lie between 0 and 2 km.
            Assert.InRange(info.DistanceKm!.Value, 0, 2);

            var anonymous = new GeoNamesClient($"http://127.0.0.1:{port}/", userName: null);
            // A client built with a null user name throws InvalidOperationException on lookup.
            Assert.Throws<InvalidOperationException>(() => anonymous.FindNearby(48.14, 11.58, null, null));
        }
        finally
        {
            stub.Kill(entireProcessTree: true);
            stub.WaitForExit();
        }
    }

    internal static int FreePort()
    {
        // Port 0 lets the system pick a free port. The listener is stopped at once so the stub
        // process can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // Runs the built stand-in (stubs/geonames) with `dotnet` and waits for its "listening" line.
    private static Process _StartStandIn(int port)
    {
        DirectoryInfo root = new(AppContext.BaseDirectory);
        // Walks up one parent at a time; reaching the file-system root without finding the
        // solution throws.
        while (!File.Exists(Path.Combine(root.FullName, "Zenterel.sln")))
        {
            root = root.Parent ?? throw new InvalidOperationException("Zenterel.sln not found above the test folder.");
        }

        // Searches all build output folders and takes the most recently written DLL when several
        // configurations exist.
        string dll = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "geonames", "bin"), "GeoNamesStub.dll", SearchOption.AllDirectories)
            .OrderByDescending(File.GetLastWriteTimeUtc).First();
        var process = Process.Start(new ProcessStartInfo("dotnet", [dll, port.ToString()]) { RedirectStandardOutput = true })!;
        string? line;
        while ((line = process.StandardOutput.ReadLine()) is not null && !line.Contains("listening", StringComparison.Ordinal))
        {
        }

        // A null line means standard output closed before the ready message, so the stub ended
        // without listening.
        Assert.NotNull(line);
        // Keeps reading the redirected output in the background, so the child does not stall when
        // the pipe buffer fills.
        process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        return process;
    }
}
