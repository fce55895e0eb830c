/*
 * Starts KAcTeletServer.exe under mono as a child process on a free loopback port, serving the
 * providers Clientes and Pedidos, and gathers its output lines in Lineas. Tests then call Espera
 * to wait until the server prints a given line. Iniciar reuses the same port, so a restarted
 * server keeps its address. Dispose closes the child's stdin, which ends the server's wait on
 * standard input, and then waits for it to exit.
 */
namespace TormeBex.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Xunit;

    // Runs the server stand-in (stubs/KAcTeletServer) with Mono on a free port of localhost.
    public sealed class Servidor : IDisposable
    {
        /// <summary>
        /// Goes five directories up from the test output directory, then into the server's bin
        /// folder under the name of the output directory's parent, and finally into net48.
        /// </summary>
        static readonly string Exe = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/KAcTeletServer/bin",
            new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48/KAcTeletServer.exe"));
        public readonly ConcurrentQueue<string> Lineas = new ConcurrentQueue<string>();
        public readonly string Puerto;
        Process proceso;

        public Servidor()
        {
            // Binding to port 0 makes the system pick an unused port. The listener is stopped
            // right away so the server can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            proceso = Process.Start(new ProcessStartInfo("mono", Exe + " " + Puerto + " Clientes Pedidos")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // Clearing the queue keeps Espera from matching the previous process's listening line
            // after a restart. No output is lost, because reading starts only at
            // BeginOutputReadLine.
            Lineas.Clear();
            proceso.OutputDataReceived += (sender, e) => Lineas.Enqueue(e.Data);
            proceso.BeginOutputReadLine();
            Espera("Escuchando en net.tcp://localhost:" + Puerto + "/IKAcTeletWCF");
        }

        public void Espera(string linea)
        {
            // Polls every 100 ms, up to 300 times (about 30 s). Assert.Contains then fails the
            // test if the line never appeared.
            for (int i = 0; i < 300 && !Lineas.Contains(linea); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains(linea, Lineas);
        }

        public void Dispose()
        {
            proceso.StandardInput.Close();
            proceso.WaitForExit();
        }
    }
}
