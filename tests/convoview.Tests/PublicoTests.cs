/*
 * bUnit tests of what a visitor sees without signing in: the open calls, call and position
 * details, the help page, the counter, and the guards on management pages. These tests skip
 * IniciarSesion, so loose JS interop answers localStorage.getItem with a default and the app
 * renders signed out. The last test signs in partway through with ILoginService to check which
 * pages each role may open.
 */
using Bunit;
using convoview.Auth;
using convoview.Auxiliar;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace convoview.Tests
{
    public class PublicoTests : PruebaApp
    {
        [Fact]
        public void Job1_OpenCallsListOnlyEnabledCallsOpenToday()
        {
            var app = Abrir("/");

            // Signed out, only the open tab is shown: enabled calls open today. The closed 2025
            // call and the one in preparation are missing, and there is no "Todas" tab.
            app.WaitForAssertion(() => Assert.Contains("Convocatoria docentes 2026", app.Find("#nav-home").TextContent));
            var abiertas = app.Find("#nav-home").TextContent;
            Assert.Contains("Convocatoria administrativos 2026", abiertas);
            Assert.DoesNotContain("Convocatoria docentes 2025", abiertas);
            Assert.DoesNotContain("Convocatoria en preparación", abiertas);
            Assert.DoesNotContain("Todas", app.Find("#nav-tab").TextContent);
        }

        [Fact]
        public void Job3_CallDetailsGroupPositionsByCategoryInAccordionsThatOpen()
        {
            var app = Abrir("/detalles/1");

            app.WaitForAssertion(() => Assert.Equal("Convocatoria docentes 2026", app.Find("h1").TextContent));
            Assert.Contains("Plazas docentes de la Facultad de Ingeniería.", app.Markup);
            // Positions are grouped under one heading per category, in this order.
            Assert.Equal(new[] { "Docente", "Técnico" }, app.FindAll("h5").Select(h => h.TextContent));
            var boton = app.Find(".accordion-button");
            Assert.Equal("#101", boton.GetAttribute("data-bs-target"));
            // Bootstrap toggles every element the target names: only the panel may carry the id.
            Assert.Single(app.FindAll("[id='101']"));
            Assert.Contains("accordion-collapse", app.Find("[id='101']").ClassName);
            // This seeded position must not be listed on the call's page.
            Assert.DoesNotContain("Docente de Redes", app.Markup);
            // Signed out, each position offers a "¿Cómo postularse?" link instead of an apply
            // button.
            Assert.All(app.FindAll(".accordion-body a.btn"), a => Assert.Equal("¿Cómo postularse?", a.TextContent));
        }

        [Fact]
        public void Job4_PositionShowsItsDetailsAndAnUnknownOneIsNotFound()
        {
            var app = Abrir("/detalles/plaza/101");

            app.WaitForAssertion(() => Assert.Equal("Docente de Programación", app.Find("h3").TextContent));
            Assert.Contains("Quito", app.Markup);
            Assert.Contains("Tiempo completo", app.Markup);
            // The description is rendered as HTML, so the bold tag appears in the markup rather
            // than escaped.
            Assert.Contains("<b>programación</b>", app.Markup);

            var desconocida = Abrir("/detalles/plaza/999");
            desconocida.WaitForAssertion(() => Assert.Contains("No se encontró plaza", desconocida.Markup));
        }

        [Fact]
        public void Job5_HelpHasThreeSectionsWithTheirPanelsAndServedPictures()
        {
            var app = Abrir("/help");

            var botones = app.FindAll(".accordion-button");
            Assert.Equal(3, botones.Count);
            foreach (var boton in botones)
            {
                // Each section's button must open exactly one panel, so its target selector
                // matches a single element.
                Assert.Single(app.FindAll(boton.GetAttribute("data-bs-target")));
            }
            var wwwroot = Path.Combine(ApiStandIn.Raiz(), "src", "convoview", "wwwroot");
            // Image sources are expected to start with a slash, so plain concatenation gives a
            // path under wwwroot.
            Assert.All(app.FindAll("img"), img => Assert.True(File.Exists(wwwroot + img.GetAttribute("src"))));
        }

        [Fact]
        public void Job16_CounterCountsClicks()
        {
            var app = Abrir("/counter");

            app.Find("button.btn-primary").Click();
            app.Find("button.btn-primary").Click();

            // Two clicks give a count of 2.
            Assert.Equal("Current count: 2", app.Find("p[role=status]").TextContent);
        }

        [Fact]
        public async Task Job17_GuardedPagesRefuseSignedOutUsersAndWrongRoles()
        {
            var app = Abrir("/adminconvo");
            app.WaitForAssertion(() => Assert.Contains("No está autorizado", app.Markup));
            Assert.DoesNotContain("Gestión de convocatorias", app.Find("main").TextContent);

            var token = await IniciarSesion("gestor@convo.example");
            // The token is handed to ILoginService on the renderer's dispatcher, so the signed-in
            // state reaches the already rendered App. The manager is refused /adminplaza but may
            // open /application.
            await app.InvokeAsync(() => Services.GetRequiredService<ILoginService>().Login(new Token { token = token }));
            Navegacion.NavigateTo("/adminplaza");
            app.WaitForAssertion(() => Assert.Contains("No está autorizado", app.Find("main").TextContent));

            Navegacion.NavigateTo("/application");
            app.WaitForAssertion(() => Assert.Contains("Postulaciones recibidas", app.Find("main").TextContent));
        }
    }
}
