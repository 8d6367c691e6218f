using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace KNmPrapaBD.Tests
{
    /// <summary>
    /// Runs the stand-in server KNmPrapaWCF.exe as its own mono process on a loopback port, with
    /// one KNmPrapa logged in to it, as the COM caller keeps one. Mono's server can stop accepting
    /// when a session closes while another connects, so the tests share that one session.
    /// </summary>
    public class ServidorPrueba : IDisposable
    {
        public readonly string Puerto;
        public readonly KNmPrapa Prapa = new KNmPrapa();
        private readonly StringBuilder salida = new StringBuilder();
        private Process proceso;

        public ServidorPrueba()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
            Prapa.Set_Appserver("localhost", Puerto);
            object dataOut;
            string error;
            Prapa.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error);
        }

        public string Salida { get { lock (salida) { return salida.ToString(); } } }

        public void Iniciar()
        {
            var listo = new ManualResetEventSlim();
            proceso = new Process();
            proceso.StartInfo = new ProcessStartInfo("mono",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmPrapaWCF.exe") + " " + Puerto)
            { UseShellExecute = false, RedirectStandardOutput = true };
            proceso.OutputDataReceived += (s, e) =>
            {
                lock (salida) { salida.AppendLine(e.Data); }
                if (e.Data != null && e.Data.Contains("escuchando")) { listo.Set(); }
            };
            proceso.Start();
            proceso.BeginOutputReadLine();
            if (!listo.Wait(TimeSpan.FromSeconds(20))) { throw new TimeoutException("KNmPrapaWCF no inicio"); }
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        public void Dispose()
        {
            Prapa.Dispose();
            Detener();
        }
    }
}
