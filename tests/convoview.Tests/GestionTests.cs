/*
 * bUnit tests of the management pages for calls, positions and received applications. Each test
 * signs in an admin or manager account through the API, renders App at a route, drives the form
 * dialogs with Change, Submit and Click, and then checks the rows the page renders again from the
 * API. Row counts such as two calls in #nav-home and four in #nav-profile come from the seed data.
 * xUnit builds a new class instance for each test, so each test gets a fresh API process from
 * PruebaApp and its changes don't reach other tests.
 */
using Bunit;
using System.Net.Http.Json;
using Xunit;

namespace convoview.Tests
{
    public class GestionTests : PruebaApp
    {
        /// <summary>
        /// The call dialog counts as ready only when its department select holds three options.
        /// Callers wait on this before they fill or read the form.
        /// </summary>
        private Task FormConvoCargado(IRenderedComponent<App> app)
        {
            return Esperar(app, () => Assert.Equal(3, app.FindAll("#Departamento option").Count));
        }

        [Fact]
        public async Task Job13_CreateEditAndDeleteACall()
        {
            await IniciarSesion("admin@convo.example");
            var app = Abrir("/adminconvo");
            // The counts at the start: four rows under #nav-profile and two under #nav-home.
            // Creating a call should raise #nav-home to three, and deleting it should bring it
            // back to two while #nav-profile stays at four.
            await Esperar(app, () => Assert.Equal(4, app.FindAll("#nav-profile tbody tr").Count));
            Assert.Equal(2, app.FindAll("#nav-home tbody tr").Count);

            // The warning button opens the call dialog empty, for a new call.
            app.Find("button.btn-warning").Click();
            await FormConvoCargado(app);
            app.Find("#convo_name").Change("Convocatoria de prueba");
            app.Find("#Periodo").Change("2026-1");
            app.Find("#Categoria").Change("2");
            app.Find("#Departamento").Change("1");
            app.Find(".modal input[type=checkbox]").Change(true);
            app.Find(".modal form").Submit();
            await Esperar(app, () => Assert.Equal(3, app.FindAll("#nav-home tbody tr").Count));
            Assert.Empty(app.FindAll(".modal"));
            // The list shows the saved name in upper case, so "Convocatoria de prueba" is checked
            // as "CONVOCATORIA DE PRUEBA".
            Assert.Contains("CONVOCATORIA DE PRUEBA", app.Find("#nav-home").TextContent);

            // The new call is the third row (index 2). Clicking a row opens it for editing, and
            // the name input comes back holding the upper-cased stored value.
            app.FindAll("#nav-home tbody tr")[2].Click();
            await FormConvoCargado(app);
            Assert.Equal("CONVOCATORIA DE PRUEBA", app.Find("#convo_name").GetAttribute("value"));
            app.Find("#convo_name").Change("Convocatoria editada");
            app.Find(".modal form").Submit();
            await Esperar(app, () => Assert.Contains("CONVOCATORIA EDITADA", app.Find("#nav-home").TextContent));

            app.FindAll("#nav-home tbody tr")[2].Click();
            await FormConvoCargado(app);
            // Deleting passes through a Swal.fire confirmation, which PruebaApp always answers as
            // confirmed.
            app.Find(".modal .btn-danger").Click();
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("#nav-home tbody tr").Count));
            Assert.Equal(4, app.FindAll("#nav-profile tbody tr").Count);
            // Alertas joins the string fields of every dialog shown, so the deletion message is
            // found among them.
            Assert.Contains("Convocatoria borrada", Alertas());
        }

        [Fact]
        public async Task ApiErrorShowsTheServersMessage()
        {
            await IniciarSesion("admin@convo.example");
            var app = Abrir("/adminconvo");
            await Esperar(app, () => app.Find("#nav-home tbody tr"));
            // The first seeded call has positions, so the API refuses to delete it. The page shows
            // the server's own message and leaves the dialog open.
            app.Find("#nav-home tbody tr").Click();
            await FormConvoCargado(app);

            app.Find(".modal .btn-danger").Click();

            app.WaitForAssertion(() => Assert.Contains("No se puede borrar una convocatoria que tiene plazas", Alertas()));
            Assert.NotEmpty(app.FindAll(".modal"));
        }

        [Fact]
        public async Task Job14_CreateEditAndDeleteAPositionWithRichText()
        {
            const string descripcion = "<p>Con <strong>negrita</strong></p>";
            await IniciarSesion("admin@convo.example");
            // Any read of the rich-text editor returns this HTML, so saving sends it as the
            // position description.
            JSInterop.Setup<string>("componentes.obtenerHtml", _ => true).SetResult(descripcion);
            var app = Abrir("/adminplaza");
            await Esperar(app, () => app.Find("select"));
            app.Find("select").Change("2");
            await Esperar(app, () => Assert.Equal(2, app.FindAll("tbody tr").Count));

            app.Find("button.btn-warning").Click();
            // Opening the dialog loads the editor once through componentes.cargarHtml. Waiting for
            // that call means the form is rendered and ready to fill.
            await Esperar(app, () => Assert.Single(JSInterop.Invocations["componentes.cargarHtml"]));
            // Fields are picked by position: the first text input holds the name and the second a
            // numeric value, followed by three selects and the single checkbox.
            app.FindAll(".modal input.form-control")[0].Change("Analista de datos");
            app.FindAll(".modal input.form-control")[1].Change("1500");
            app.FindAll(".modal select.form-select")[0].Change("2");
            app.FindAll(".modal select.form-select")[1].Change("1");
            app.FindAll(".modal select.form-select")[2].Change("1");
            app.Find(".modal input[type=checkbox]").Change(true);
            app.Find(".modal form").Submit();
            await Esperar(app, () => Assert.Equal(3, app.FindAll("tbody tr").Count));
            Assert.Contains("Analista de datos", app.Find("tbody").TextContent);

            app.FindAll("tbody tr")[2].Click();
            // When the saved row is reopened, the description arrives as the second argument of
            // the latest cargarHtml call. This shows the HTML came back from the API unchanged.
            await Esperar(app, () => Assert.Equal(descripcion, JSInterop.Invocations["componentes.cargarHtml"][^1].Arguments[1]));
            // Quotes in the name check that it survives the save and the row's rendering.
            app.FindAll(".modal input.form-control")[0].Change("Analista de datos \"senior\"");
            app.Find(".modal form").Submit();
            // The row shows the dialog's own object, so only the closed dialog tells the save worked.
            await Esperar(app, () => Assert.Empty(app.FindAll(".modal")));
            Assert.Contains("Analista de datos \"senior\"", app.Find("tbody").TextContent);

            await app.InvokeAsync(() => app.FindAll("tbody tr")[2].Click());
            // The third cargarHtml call (after create and edit) shows the dialog has opened again,
            // so the delete button that follows belongs to it.
            await Esperar(app, () => Assert.Equal(3, JSInterop.Invocations["componentes.cargarHtml"].Count));
            app.Find(".modal .btn-danger").Click();
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll("tbody tr").Count));
        }

        [Fact]
        public async Task Job15_ReceivedApplicationsOfACall()
        {
            await IniciarSesion("gestor@convo.example");
            var app = Abrir("/application");
            // The select offers a placeholder with an empty value, then the calls 1, 3 and 4 that
            // this manager account can choose.
            await Esperar(app, () => Assert.Equal(new[] { "", "1", "3", "4" }, app.FindAll("option").Select(o => o.GetAttribute("value"))));

            app.Find("select").Change("1");

            // Call 1 shows its two categories: Técnico says "Sin postulaciones", while Docente
            // holds Ana's application with her contact data and its date.
            app.WaitForAssertion(() => Assert.Equal(new[] { "Docente", "Técnico" }, app.FindAll("h5").Select(h => h.TextContent)));
            var fila = app.Find("tbody tr");
            Assert.Contains("Ana Torres", fila.TextContent);
            Assert.Contains("ana@convo.example", fila.TextContent);
            Assert.Contains("0990000003", fila.TextContent);
            Assert.Contains("2026-11-21 09:00:00", fila.TextContent);
            Assert.Contains("Sin postulaciones", app.Markup);
            using var cliente = new HttpClient();
            // The CV link is an absolute URL on the API, and it is fetched directly to check that
            // a PDF is served.
            var curriculo = await cliente.GetAsync(fila.QuerySelector("a").GetAttribute("href"));
            Assert.Equal("application/pdf", curriculo.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public async Task ApplicationsPageIgnoresItsPlaceholderOption()
        {
            await IniciarSesion("gestor@convo.example");
            var app = Abrir("/application");
            await Esperar(app, () => app.Find("select"));
            app.Find("select").Change("1");
            await Esperar(app, () => Assert.Contains("Ana Torres", app.Markup));

            // Choosing the placeholder must leave the previous results on screen rather than
            // clearing them or loading anything.
            app.Find("select").Change("");

            Assert.Contains("Ana Torres", app.Markup);
            Assert.Equal(2, app.FindAll("h5").Count);
        }

        [Fact]
        public async Task ApplicationsOfACallNoLongerManagedAreNotShownUnderIt()
        {
            await IniciarSesion("gestor@convo.example");
            var app = Abrir("/application");
            await Esperar(app, () => app.Find("select"));
            app.Find("select").Change("1");
            await Esperar(app, () => Assert.Contains("Ana Torres", app.Markup));
            // A second client signs in as admin and updates call 3 directly through the API, with
            // the department and other values shown below. The page loaded its select before this
            // change, so call 3 is still offered there.
            using var cliente = new HttpClient { BaseAddress = new Uri(api.Url) };
            cliente.DefaultRequestHeaders.Authorization = new("Bearer", await Token("admin@convo.example"));
            var movida = await cliente.PutAsJsonAsync("apiconvo/api/convo/3", new { nomb_convo = "Convocatoria docentes 2025", desc_convo = "",
                fini_convo = "2025-01-01", ffin_convo = "2025-03-31", periodo = "2026-1", idcategoria = "1", iddepart = "2", enable = "1" });
            Assert.True(movida.IsSuccessStatusCode);

            app.Find("select").Change("3");

            // After the update, choosing call 3 must show no categories and none of the
            // applications shown earlier.
            app.WaitForAssertion(() => Assert.Empty(app.FindAll("h5")));
            Assert.DoesNotContain("Ana Torres", app.Markup);
        }
    }
}
