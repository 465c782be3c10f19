/*
 * Starts the built ApiConvo as a child dotnet process on port 0, learns the address it bound from
 * its console, and keeps every console line so Codigo can find the six-digit codes printed for
 * each address. The constructor blocks until the listening line appears, so Url is set before a
 * test can use it. The output handler appends on its own thread while Codigo reads, so both go
 * through a lock on salida. Dispose kills the whole process tree.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace convoview.Tests
{
    /// <summary>
    /// The API stand-in (stubs/ApiConvo), started on a free loopback port with its seed data; what
    /// it prints, the mailed codes among it, is kept.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        private readonly Process proceso;
        private readonly StringBuilder salida = new StringBuilder();

        public string Url { get; }

        public ApiStandIn()
        {
            var carpeta = Path.Combine(Raiz(), "stubs", "ApiConvo");
            // The DLL path follows this test assembly's build configuration, so ApiConvo must have
            // been built with the same one.
            var configuracion = typeof(ApiStandIn).Assembly.GetCustomAttribute<AssemblyConfigurationAttribute>().Configuration;
            var inicio = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = carpeta,
                RedirectStandardOutput = true,
                ArgumentList = { Path.Combine(carpeta, "bin", configuracion, "net10.0", "ApiConvo.dll"), "--urls", "http://127.0.0.1:0" }
            };
            var escuchando = new TaskCompletionSource<string>();
            proceso = new Process { StartInfo = inicio };
            proceso.OutputDataReceived += (_, e) =>
            {
                // e.Data is null once the stream ends, hence the empty-string fallback on the
                // match below.
                lock (salida) salida.AppendLine(e.Data);
                var direccion = Regex.Match(e.Data ?? "", @"Now listening on: (http://\S+)");
                if (direccion.Success) escuchando.TrySetResult(direccion.Groups[1].Value + "/");
            };
            proceso.Start();
            proceso.BeginOutputReadLine();
            if (!escuchando.Task.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("The API stand-in did not start");
            Url = escuchando.Task.Result;
        }

        /// <summary>
        /// The last code mailed to the address, as the stand-in's console shows it.
        /// </summary>
        public string Codigo(string correo)
        {
            // Polls the whole output every 50 ms for up to about 10 seconds. The address is
            // escaped so its dots match literally, and the last match wins, so after a second
            // request the newer code is returned.
            var limite = DateTime.Now.AddSeconds(10);
            while (true)
            {
                string texto;
                lock (salida) texto = salida.ToString();
                var codigos = Regex.Matches(texto, Regex.Escape(correo) + @": su código de validación es (\d{6})");
                if (codigos.Count > 0) return codigos[^1].Groups[1].Value;
                if (DateTime.Now > limite) throw new TimeoutException("No code was mailed to " + correo);
                Thread.Sleep(50);
            }
        }

        public static string Raiz()
        {
            var carpeta = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(carpeta.FullName, "stubs"))) carpeta = carpeta.Parent;
            return carpeta.FullName;
        }

        public void Dispose()
        {
            proceso.Kill(true);
            proceso.Dispose();
        }
    }
}
