/*
 * bUnit tests of signing in, registering and signing out through the pages, using the codes the
 * API prints to its console, read with api.Codigo. PedirCodigo and Validar split the login form
 * into its two steps: first the address with the norobot box, then the six-digit code.
 */
using Bunit;
using convoview.Auth;
using convoview.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace convoview.Tests
{
    public class SesionTests : PruebaApp
    {
        /// <summary>
        /// Fills the address, ticks #norobot and submits, then waits for the code field that
        /// appears once the API has taken the request.
        /// </summary>
        private static Task PedirCodigo(IRenderedComponent<App> app, string correo)
        {
            app.Find("#name").Change(correo);
            app.Find("#norobot").Change(true);
            app.Find("form").Submit();
            return Esperar(app, () => app.Find("#codigotp"));
        }

        private static void Validar(IRenderedComponent<App> app, string codigo)
        {
            app.Find("#codigotp").Change(codigo);
            app.Find("form").Submit();
        }

        [Fact]
        public async Task Job6_SignInWithTheMailedCodeAfterAWrongOne()
        {
            var app = Abrir("/login");
            // The submit button starts disabled, before #norobot is ticked.
            Assert.True(app.Find("button[type=submit]").HasAttribute("disabled"));

            await PedirCodigo(app, "ana@convo.example");
            // A wrong code brings up an error message and leaves the code field in place, so the
            // mailed code can still be entered.
            Validar(app, "000000");
            await Esperar(app, () => Assert.Contains("Código de validación incorrecto", Alertas()));
            Assert.NotNull(app.Find("#codigotp"));

            Validar(app, api.Codigo("ana@convo.example"));
            app.WaitForAssertion(() => Assert.Equal("http://localhost/", Navegacion.Uri));
            // A valid code leads home, and the header greets the address and offers sign-out.
            Assert.Contains("Hola, ana@convo.example", app.Find("header").TextContent);
            Assert.Contains("Cerrar sesión", app.Find("header").TextContent);
        }

        [Fact]
        public void SignInRefusesAnEmptyEmailBeforeAskingTheApi()
        {
            var app = Abrir("/login");
            app.Find("#norobot").Change(true);
            app.Find("form").Submit();

            Assert.Contains("Ingrese su correo electrónico", app.Markup);
            Assert.Empty(app.FindAll("#codigotp"));
            // No loading dialog was opened, which shows the form stopped at its own validation
            // before any request.
            Assert.Empty(JSInterop.Invocations["Swal.showLoading"]);
        }

        [Fact]
        public async Task Job7_RegisterANewEmailThenSignIn()
        {
            var app = Abrir("/preregister");
            Assert.Equal("Iniciar registro", app.Find("h3").TextContent);

            await PedirCodigo(app, "nora@convo.example");
            // An unknown address is told to register, but a code is still mailed, and it leads to
            // /register.
            Assert.Contains("Debe registrarse", Alertas());
            Validar(app, api.Codigo("nora@convo.example"));
            app.WaitForAssertion(() => Assert.Equal("http://localhost/register", Navegacion.Uri));

            // The register form arrives holding the validated address, and its submit button
            // starts disabled.
            await Esperar(app, () => Assert.Equal("nora@convo.example", app.Find("#email").GetAttribute("value")));
            Assert.True(app.Find("button[type=submit]").HasAttribute("disabled"));
            app.Find("#dni").Change("1711111111");
            app.Find("#nombres").Change("Nora");
            app.Find("#apel").Change("Paz");
            app.Find("#movil").Change("0991234567");
            app.Find("#acepta").Change(true);
            app.Find("form").Submit();
            app.WaitForAssertion(() => Assert.Equal("http://localhost/login", Navegacion.Uri));
            Assert.Contains("Registro completado", Alertas());

            // The new account can then sign in through the API.
            Assert.NotEmpty(await IniciarSesion("nora@convo.example"));
        }

        [Fact]
        public async Task Job8_SignOutForgetsTheTokenAndGoesHome()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/myapplications");
            app.WaitForAssertion(() => Assert.Contains("Mis Postulaciones", app.Markup));

            Navegacion.NavigateTo("/logout");

            app.WaitForAssertion(() => Assert.Equal("http://localhost/", Navegacion.Uri));
            app.WaitForAssertion(() => Assert.Contains("Iniciar sesión", app.Find("header").TextContent));
            // Signing out removes the stored token once, returns home, and the header offers
            // sign-in again.
            Assert.Single(JSInterop.Invocations["localStorage.removeItem"]);
            var curriculo = await Services.GetRequiredService<IApiConvo>().Get<string>("http://api.example/apiconvo/api/curriculum");
            Assert.True(curriculo.Error);
        }
    }
}
