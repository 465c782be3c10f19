/*
 * Renders a tabbed page of calls: an open tab for every visitor and a second "Todas" tab whose
 * button only authorized users see, each filled with cards built straight through
 * RenderTreeBuilder. OnInitializedAsync fetches the open list and then the full list through the
 * injected API client into cvtorias and todasConvocatorias. BuildRenderTree passes each list to
 * RenderLista, which calls RenderTarjeta per item. The todas flag switches the card rules to hide
 * disabled items, badge closed ones and use a longer details link.
 */
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
using convoview.Shared;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Globalization;
using System.Net.Http.Json;

namespace convoview.Pages
{
    public class Convo : ComponentBase
    {
        [Inject] private ILoginService loginService { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private SweetAlertService swal { get; set; }
        [Inject] private IApiConvo api { get; set; }
        [Inject] private ILogger<Convo> Logger { get; set; }
        /// <summary>
        /// Stays null until OnInitializedAsync assigns it, and RenderLista treats null as still
        /// loading; once loaded it is never null, only possibly empty.
        /// </summary>
        public List<Convocatoria> cvtorias;
        public List<Convocatoria> todasConvocatorias; 
        private string error = "";
        /// <summary>
        /// Scratch results shared by both fetch methods; each call overwrites them, so they hold
        /// only the last parsed response.
        /// </summary>
        Respuesta resp = new Respuesta();
        Convocatoria[] convo;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "mb-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "nav nav-tabs");
            builder.AddAttribute(4, "id", "nav-tab");
            builder.AddAttribute(5, "role", "tablist");
            builder.AddMarkupContent(6, "<button class=\"nav-link active px-5\" id=\"nav-home-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#nav-home\" type=\"button\" role=\"tab\" aria-controls=\"nav-home\" aria-selected=\"true\">Abiertas</button>");
            builder.OpenComponent<AuthorizeView>(7);
            // Only the tab button sits inside AuthorizeView; the nav-profile pane below is built
            // for every user, but without this button it has no visible tab to open it.
            builder.AddAttribute(8, "Authorized", (RenderFragment<AuthenticationState>)(context => tabs =>
                tabs.AddMarkupContent(9, "<button class=\"nav-link px-5\" id=\"nav-profile-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#nav-profile\" type=\"button\" role=\"tab\" aria-controls=\"nav-profile\" aria-selected=\"false\">Todas</button>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "tab-content");
            builder.AddAttribute(12, "id", "nav-tabContent");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "tab-pane fade show active");
            builder.AddAttribute(15, "id", "nav-home");
            builder.AddAttribute(16, "role", "tabpanel");
            builder.AddAttribute(17, "aria-labelledby", "nav-home-tab");
            builder.AddAttribute(18, "tabindex", "0");
            // Passing false shows the open list in full, with no Enabled filter, no closed badge
            // and plain details links.
            RenderLista(builder, cvtorias, false);
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "tab-pane fade");
            builder.AddAttribute(21, "id", "nav-profile");
            builder.AddAttribute(22, "role", "tabpanel");
            builder.AddAttribute(23, "aria-labelledby", "nav-profile-tab");
            builder.AddAttribute(24, "tabindex", "1");
            RenderLista(builder, todasConvocatorias, true);
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderLista(RenderTreeBuilder builder, List<Convocatoria> lista, bool todas)
        {
            // Checks run in this order: a non-empty list gives cards, null gives the Loader, and
            // an empty list gives the message. Before loading both tabs show the Loader; after a
            // failed fetch the list is empty, so the message appears.
            if (lista != null && lista.Count > 0)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row");
                foreach (Convocatoria c in lista)
                {
                    // Disabled items are dropped only in the full list. If every item is disabled,
                    // Count is still above zero, so an empty row renders instead of the message.
                    if (todas && !c.Enabled)
                    {
                        continue;
                    }
                    RenderTarjeta(builder, c, todas);
                }
                builder.CloseElement();
            }
            else if (lista == null)
            {
                builder.OpenComponent<Loader>(2);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(3, "<p>No hay convocatorias disponibles</p>");
            }
        }

        private void RenderTarjeta(RenderTreeBuilder builder, Convocatoria c, bool todas)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col col-md-6 col-lg-4 mb-4");
            builder.OpenElement(12, "div");
            // The full-list card adds position-relative so the absolutely placed closed badge is
            // anchored to the card's corner.
            builder.AddAttribute(13, "class", todas ? "card border-0 bg-light h-100 p-xl-2 position-relative" : "card border-0 bg-light h-100 p-xl-2");
            // ParseExact throws a FormatException unless Ffin_convo is exactly yyyy/MM/dd. The
            // parsed date is local midnight, so a call is marked closed from the day after its
            // closing day.
            if (todas && DateTime.ParseExact(c.Ffin_convo, "yyyy/MM/dd", CultureInfo.InvariantCulture) < DateTime.Today)
            {
                builder.AddMarkupContent(14, "<span class=\"position-absolute badge rounded-pill bg-danger\" style=\"top: -10px; right: 10px;\">Cerrada</span>");
            }

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "card-body");
            builder.OpenElement(17, "h6");
            builder.AddAttribute(18, "class", "card-title small fw-bold");
            builder.AddContent(19, c.Nomb_convo);
            builder.CloseElement();
            builder.AddMarkupContent(20, "<hr class=\"bg-secondary bg-opacity-75 mb-4\">");
            builder.OpenElement(21, "p");
            builder.AddAttribute(22, "class", "card-subtitle mb-2 text-body-secondary");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "badge bg-secondary");
            builder.AddContent(25, c.Desc_cat);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(26, "p");
            builder.AddAttribute(27, "class", "card-text max-3-lines");
            builder.AddContent(28, c.Desc_convo);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "card-footer bg-transparent border-0 d-flex justify-content-between align-items-end");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "text-muted small");
            builder.AddMarkupContent(33, "Cierre: ");
            builder.OpenElement(34, "small");
            builder.AddContent(35, c.Ffin_convo);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(36, "div");
            builder.OpenElement(37, "a");
            // For Id_convo 7 the full list links to "/detalles/7/1" and the open list to
            // "/detalles/7".
            builder.AddAttribute(38, "href", todas ? "/detalles/" + c.Id_convo + "/1" : "/detalles/" + c.Id_convo);
            builder.AddAttribute(39, "class", "card-link");
            builder.AddContent(40, "Ver detalles");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The awaits run one after the other. Blazor renders once when the first await yields and
        /// again when the method finishes, so the open tab keeps its Loader until both requests are
        /// done.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            cvtorias = await GetConvocatorias();
            todasConvocatorias = await GetTodasConvocatorias();
        } 
        public async Task<List<Convocatoria>> GetConvocatorias()
        { 
            List<Convocatoria> convocatorias = new List<Convocatoria>();
            var getconvo = await api.GetConvocatoriasAbiertas();
            // On failure, the message is shown and kept in the shared error field.
            // GetTodasConvocatorias can overwrite it later.
            if (getconvo.Error)
            {
                error = await getconvo.ObtenerMensajeError();
                await swal.FireAsync("Error", error, SweetAlertIcon.Error);
            }
            else
            { 
                // The raw response is turned into a string and parsed into Respuesta, then its
                // data is turned into a string again and parsed into a Convocatoria array. When
                // data is null, the empty list is returned.
                resp = JsonConvert.DeserializeObject<Respuesta>(getconvo.Response.ToString());
                if (resp.data != null)
                {
                    convo = JsonConvert.DeserializeObject<Convocatoria[]>(resp.data.ToString());

                    foreach (Convocatoria item in convo)
                    {
                        convocatorias.Add(item);
                    }
                }
            }
            return convocatorias;
        }
        public async Task<List<Convocatoria>> GetTodasConvocatorias()
        {
            List<Convocatoria> convocatorias = new List<Convocatoria>();
            // This generic call already yields a typed Respuesta, so only its data needs a second
            // parse into Convocatoria objects.
            var getconvo = await api.Get<Token, Respuesta>($"https://api.example/apiconvo/api/convocatoria/all"); 
            // On an error the message replaces whatever GetConvocatorias stored in error and is
            // shown in a dialog. The empty list returned then makes the tab show the no-calls
            // message.
            if (getconvo.Error)
            {
                error = await getconvo.ObtenerMensajeError();
                await swal.FireAsync("Error", error, SweetAlertIcon.Error);
            }
            else if (getconvo.Response.data != null)
            {
                convo = JsonConvert.DeserializeObject<Convocatoria[]>(getconvo.Response.data.ToString());

                foreach (Convocatoria item in convo)
                {
                    convocatorias.Add(item);
                }
            }
            return convocatorias;
        }
    }
}
