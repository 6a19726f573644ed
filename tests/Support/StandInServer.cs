/*
 * Starts a python script under the repository root with "--port" and a free loopback port followed
 * by any extra arguments. The constructor blocks until that port accepts TCP connections. Dispose
 * kills the process tree and waits for it to exit.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Support
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Runs one of the python stand-in servers under stubs/ on a free loopback port for a test class.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _process;

        public StandInServer(string script, params string[] arguments)
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the script
            // can bind it.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var info = new ProcessStartInfo("python3") { UseShellExecute = false };
            info.ArgumentList.Add(Path.Combine(RepositoryRoot, script));
            info.ArgumentList.Add("--port");
            info.ArgumentList.Add(Port.ToString());
            foreach (var argument in arguments)
            {
                info.ArgumentList.Add(argument);
            }
            _process = Process.Start(info);

            // Retries a connect every 100 ms; the exception filter lets the SocketException escape
            // after 100 tries or once the script has exited.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    // The first successful connect means the server is listening, so the
                    // constructor returns.
                    using (new TcpClient("127.0.0.1", Port)) { return; }
                }
                catch (SocketException) when (tries < 100 && !_process.HasExited)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public int Port { get; }

        public string Url => "http://127.0.0.1:" + Port + "/";

        /// <summary>
        /// Goes two directories up from this source file's folder, tests/Support, to reach the
        /// repository root.
        /// </summary>
        public static string RepositoryRoot => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", ".."));

        /// <summary>
        /// CallerFilePath fills in this file's path at compile time, so the root is independent of
        /// the working directory.
        /// </summary>
        private static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = null) => path;

        public void Dispose()
        {
            _process.Kill(true);
            // Waiting ensures the port and process are gone before the next test class starts.
            _process.WaitForExit();
        }
    }
}
