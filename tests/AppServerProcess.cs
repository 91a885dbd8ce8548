using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AppServerBridge;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Runs the stand-in app server (stubs/AppServer) as a Mono process on a free port of this
    /// machine, keeps what it prints, and can stop and start it again on the same port.
    /// </summary>
    public class AppServerProcess : IDisposable
    {
        public readonly string Port;
        public readonly List<string> Output = new List<string>();
        Process process;

        public AppServerProcess()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            var started = new ManualResetEventSlim();
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true } };
            process.OutputDataReceived += (s, e) => { lock (Output) Output.Add(e.Data); started.Set(); };
            process.Start();
            process.BeginOutputReadLine();
            if (!started.Wait(TimeSpan.FromSeconds(30)))
                throw new Exception("El servidor de aplicaciones no arrancó");
        }

        public void Stop()
        {
            process.Kill();
            process.WaitForExit();
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>A proxy connected to this server and logged in as user/password.</summary>
        public ComServiceProxy Login(string user = "ana", string password = "clave")
        {
            var proxy = new ComServiceProxy();
            proxy.Set_Appserver("localhost", Port);
            object data;
            string error;
            proxy.ProgramLogin(new object[] { user, password }, out data, out error);
            return proxy;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
