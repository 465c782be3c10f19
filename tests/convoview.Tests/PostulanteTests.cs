/*
 * bUnit tests of the applicant's pages: the call listings, call and position details, CV upload,
 * applying, the list of own applications and editing personal data. Each test signs in a seeded
 * applicant, then navigates and waits on the rendered markup. Ana has a CV and applications; Luis
 * has neither. Messages the app shows through Swal.fire are read back with Alertas, and navigation
 * is checked through NavigationManager's Uri.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Xunit;

namespace convoview.Tests
{
    public class PostulanteTests : PruebaApp
    {
        [Fact]
        public async Task Job2_AllCallsTabShowsEnabledCallsWithTheClosedBadge()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/");

            // A signed-in user gets the "Todas" tab with three cards. The call still in
            // preparation is left out, and only "Convocatoria docentes 2025" carries the Cerrada
            // badge.
            app.WaitForAssertion(() => Assert.Equal(3, app.FindAll("#nav-profile .card").Count));
            Assert.Contains("Todas", app.Find("#nav-tab").TextContent);
            var tarjetas = app.FindAll("#nav-profile .card");
            Assert.DoesNotContain(tarjetas, t => t.TextContent.Contains("Convocatoria en preparación"));
            Assert.Equal(new[] { "Convocatoria docentes 2025" }, tarjetas.Where(t => t.TextContent.Contains("Cerrada")).Select(t => t.QuerySelector("h6").TextContent));
            Assert.All(app.FindAll("#nav-profile a.card-link"), a => Assert.EndsWith("/1", a.GetAttribute("href")));
        }

        [Fact]
        public async Task ClosedCallShowsTheClosedButtonWhereTheApplicantHasNotApplied()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/detalles/3/1");

            // Call 3 is closed and has two positions. The one Ana applied to still shows
            // POSTULADO; the other shows a disabled closed button instead of an apply button.
            app.WaitForAssertion(() => Assert.Equal(2, app.FindAll(".accordion-item").Count));
            Assert.Equal(new[] { "POSTULADO", "Convocatoria / Plaza Cerrada" }, app.FindAll(".accordion-body .btn").Select(b => b.TextContent));
            Assert.True(app.Find(".accordion-body button").HasAttribute("disabled"));
        }

        [Fact]
        public async Task Job9_UploadRefusesANonPdfThenStoresAndShowsThePdf()
        {
            await IniciarSesion("luis@convo.example");
            var app = Abrir("/upload/1");
            await Esperar(app, () => app.FindComponent<InputFile>());
            Assert.Empty(app.FindAll("embed"));

            // A text file is refused by its type, and the page stays on /upload/1.
            app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("hola", "nota.txt", contentType: "text/plain"));
            await Esperar(app, () => Assert.Contains("Formato de archivo incorrecto", Alertas()));
            Assert.Equal("http://localhost/upload/1", Navegacion.Uri);

            // 15 × 1024 × 1024 + 1 = 15,728,641 bytes, one byte over the limit, so the upload is
            // refused by size even though it is a PDF.
            app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(new byte[15 * 1024 * 1024 + 1], "cv.pdf", contentType: "application/pdf"));
            await Esperar(app, () => Assert.Contains("Solo se permite archivo de hasta 15 MB", Alertas()));

            var pdf = File.ReadAllBytes(Path.Combine(ApiStandIn.Raiz(), "stubs", "ApiConvo", "cv-ana.pdf"));
            // A real PDF is accepted, and the page moves on to /detalles/1, the call named by the
            // upload route.
            app.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(pdf, "cv.pdf", contentType: "application/pdf"));
            app.WaitForAssertion(() => Assert.Equal("http://localhost/detalles/1", Navegacion.Uri));
            Assert.Contains("Archivo cargado", Alertas());

            // Without an id, /upload shows the stored file. The embed and the link share one URL,
            // the upload date is today's, and downloading it returns the exact bytes sent.
            Navegacion.NavigateTo("/upload");
            app.WaitForAssertion(() => app.Find("embed"));
            var enlace = app.Find("a[target=_blank]").GetAttribute("href");
            Assert.Equal(enlace, app.Find("embed").GetAttribute("src"));
            Assert.Contains(DateTime.Now.ToString("yyyy-MM-dd"), app.Markup);
            using var cliente = new HttpClient();
            Assert.Equal(pdf, await cliente.GetByteArrayAsync(enlace));
        }

        [Fact]
        public async Task Job10_ApplyTurnsTheButtonIntoApplied()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/detalles/1");
            // Ana has already applied to one of call 1's two positions, so exactly one POSTULARME
            // button is left.
            await Esperar(app, () => Assert.Single(app.FindAll("button.btn-primary")));
            Assert.Equal(new[] { "POSTULADO", "POSTULARME" }, app.FindAll(".accordion-body .btn").Select(b => b.TextContent));

            app.Find("button.btn-primary").Click();

            // After applying, both buttons read POSTULADO, and the confirmation names the
            // position.
            app.WaitForAssertion(() => Assert.Equal(new[] { "POSTULADO", "POSTULADO" }, app.FindAll(".accordion-body .btn").Select(b => b.TextContent)));
            Assert.Contains("Se ha postulado corectamente a la plaza: Técnico de laboratorio", Alertas());
        }

        [Fact]
        public async Task Job10_ApplyFromThePositionPage()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/detalles/plaza/201");
            await Esperar(app, () => app.Find("button.btn-primary"));

            app.Find("button.btn-primary").Click();

            // On a position's own page, applying turns the primary button into a green POSTULADO
            // link.
            app.WaitForAssertion(() => Assert.Equal("POSTULADO", app.Find("main a.btn-success").TextContent));
        }

        [Fact]
        public async Task ApplyingWithoutACvLeadsToTheUploadPage()
        {
            await IniciarSesion("luis@convo.example");
            var app = Abrir("/detalles/1");
            await Esperar(app, () => Assert.Equal(2, app.FindAll("button.btn-primary").Count));

            app.Find("button.btn-primary").Click();

            // Luis has no CV, so applying sends him to /upload/1 with a message, and no
            // application is made.
            app.WaitForAssertion(() => Assert.Equal("http://localhost/upload/1", Navegacion.Uri));
            Assert.Contains("No se puede postular porque no ha registrado una hoja de vida", Alertas());
            Assert.Empty(app.FindAll("a.btn-success"));
        }

        [Fact]
        public async Task Job11_MyApplicationsListAndOpenTheirDetails()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/myapplications");
            await Esperar(app, () => Assert.Equal(2, app.FindAll("tbody tr").Count));
            Assert.Contains("Docente de Cálculo", app.Find("tbody").TextContent);

            app.Find("tbody tr").Click();

            // The data is already loaded, so the details dialog opens at once on a row click
            // without waiting.
            Assert.Contains("Detalles de postulación", app.Find(".modal").TextContent);
            Assert.Contains("Quito", app.Find(".modal-body").TextContent);
            Assert.Contains("2026-11-21 09:00:00", app.Find(".modal-body").TextContent);
            app.Find(".modal-header .btn-close").Click();
            Assert.Empty(app.FindAll(".modal"));
        }

        [Fact]
        public async Task Job11_NoApplicationsSaysSo()
        {
            await IniciarSesion("luis@convo.example");
            var app = Abrir("/myapplications");

            app.WaitForAssertion(() => Assert.Contains("Aún no ha relizado postulaciones", app.Markup));
        }

        [Fact]
        public async Task Job12_MyDataChangesStay()
        {
            await IniciarSesion("ana@convo.example");
            var app = Abrir("/mydata");
            await Esperar(app, () => Assert.Equal("Ana", app.Find("#nombres").GetAttribute("value")));
            // The id number is shown but can't be edited.
            Assert.True(app.Find("#dni").HasAttribute("disabled"));

            app.Find("#nombres").Change("Ana María");
            app.Find("#movil").Change("0987654321");
            app.Find("form").Submit();
            app.WaitForAssertion(() => Assert.Contains("Datos actualizados", Alertas()));

            // Leaving the page and returning loads the form again from the API, which shows the
            // edits were stored. The untouched surname keeps its value.
            Navegacion.NavigateTo("/");
            Navegacion.NavigateTo("/mydata");
            app.WaitForAssertion(() => Assert.Equal("Ana María", app.Find("#nombres").GetAttribute("value")));
            Assert.Equal("0987654321", app.Find("#movil").GetAttribute("value"));
            Assert.Equal("Torres", app.Find("#apel").GetAttribute("value"));
        }
    }
}
