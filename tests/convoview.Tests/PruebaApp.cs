using Bunit;
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Newtonsoft.Json.Linq;
using System.Text.Json;

namespace convoview.Tests
{
    /// <summary>
    /// The app as Program.cs wires it, pointed through its own address setting at a fresh API
    /// stand-in. Every dialog is answered with its confirm button, as a user would.
    /// </summary>
    public abstract class PruebaApp : BunitContext
    {
        protected readonly ApiStandIn api = new ApiStandIn();

        static PruebaApp()
        {
            DefaultWaitTimeout = TimeSpan.FromSeconds(20);
        }

        protected PruebaApp()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            JSInterop.Setup<SweetAlertResult>("Swal.fire", _ => true).SetResult(new SweetAlertResult { IsConfirmed = true });
            var configuracion = new ConfigurationBuilder()
                .AddInMemoryCollection(new Dictionary<string, string> { ["UrlApiConvo"] = api.Url })
                .Build();
            // bUnit's placeholder would stand before the app's own authorization service.
            Services.RemoveAll<IAuthorizationService>();
            Program.ConfigureServices(Services, configuracion);
        }

        protected NavigationManager Navegacion => Services.GetRequiredService<NavigationManager>();

        protected IRenderedComponent<App> Abrir(string ruta)
        {
            Navegacion.NavigateTo(ruta);
            return Render<App>();
        }

        /// <summary>
        /// Waits for the check, then lets the renders already under way finish, so the elements
        /// found next are the ones the user acts on.
        /// </summary>
        protected static async Task Esperar(IRenderedComponent<App> app, Action comprobacion)
        {
            app.WaitForAssertion(comprobacion);
            await app.InvokeAsync(() => { });
        }

        /// <summary>
        /// Signs in through the API with the mailed code and leaves the token where the browser
        /// keeps it, so the app finds it as after a reload.
        /// </summary>
        protected async Task<string> IniciarSesion(string correo)
        {
            var token = await Token(correo);
            JSInterop.Setup<string>("localStorage.getItem", ProveedorAutenticacionJWT.TOKENKEY).SetResult(token);
            return token;
        }

        /// <summary>
        /// The token the API gives for the mailed code.
        /// </summary>
        protected async Task<string> Token(string correo)
        {
            var cliente = Services.GetRequiredService<IApiConvo>();
            var login = await cliente.Login(correo);
            var otp = JObject.Parse(login.Response.ToString())["data"]["otp"].ToString();
            var validacion = await cliente.ValLogin(correo, api.Codigo(correo), otp);
            return JObject.Parse(validacion.Response.ToString())["token"].ToString();
        }

        /// <summary>
        /// The texts of every dialog shown so far.
        /// </summary>
        protected string Alertas()
        {
            return string.Join("\n", JSInterop.Invocations["Swal.fire"]
                .SelectMany(i => ((JsonElement)i.Arguments[0]).EnumerateObject())
                .Where(p => p.Value.ValueKind == JsonValueKind.String)
                .Select(p => p.Value.GetString()));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing) api.Dispose();
        }
    }
}
