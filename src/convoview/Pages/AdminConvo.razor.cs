/*
 * Renders an admin-only page that lists convocatorias in two Bootstrap tabs, one for the open or
 * enabled set and one for all of them, plus a dialog that hosts a FormConvo for an existing or a
 * new item. GetConvo fills the two arrays from two API endpoints on first load and again each time
 * the dialog closes. Clicking a row or the new button sets the dialog fields, and the event
 * callback re-renders the page so BuildRenderTree picks them up. CerrarModal clears isShowing and
 * reloads.
 */
using BlazorDialog;
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
namespace convoview.Pages
{
    [Authorize(Roles = "Administrador")]
    [Route("/adminconvo")]
    public class AdminConvo : ComponentBase
    {
        /// <summary>
        /// Full list from the /all endpoint, shown in the second tab. It stays null until a
        /// response with data arrives, and a later error or null data keeps the previous array.
        /// </summary>
        private Convocatoria[] convo;
        /// <summary>
        /// List from the base endpoint, shown in the first tab, with the same null rules as convo.
        /// </summary>
        private Convocatoria[] convopen;
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private ILoginService loginService { get; set; }
        [Inject] private IApiConvo api { get; set; }
        [Inject] private SweetAlertService swal { get; set; }
        /// <summary>
        /// Row counters written through ref by TablaConvocatorias: i for the full table, j for the
        /// open one. After a render each holds its list's length, so three items leave it at 3.
        /// </summary>
        int i;
        int j;
        /// <summary>
        /// Dialog state read on every render and passed straight to the Dialog component.
        /// VerDetalles and HandleNuevo set it, and CerrarModal resets isShowing.
        /// </summary>
        private string tituloModal = "";
        bool isShowing = false;
        bool isCentered;
        DialogSize size;
        DialogAnimation animation;
        /// <summary>
        /// Item handed to FormConvo: the clicked row's item, or the fresh one built by HandleNuevo.
        /// </summary>
        public Convocatoria cvtoria { get; set; }
        bool nuevo;

        /// <summary>
        /// The data-bs-target values must match the pane ids nav-home and nav-profile built in
        /// BuildRenderTree. Switching panes is done by Bootstrap's script, not by Blazor.
        /// </summary>
        private const string menuPestanas =
            "<nav class=\"mb-4\"><div class=\"nav nav-tabs\" id=\"nav-tab\" role=\"tablist\">" +
            "<button class=\"nav-link active px-5\" id=\"nav-home-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#nav-home\" type=\"button\" role=\"tab\" aria-controls=\"nav-home\" aria-selected=\"true\">Abiertas / Habilitadas</button>\n" +
            "<button class=\"nav-link px-5\" id=\"nav-profile-tab\" data-bs-toggle=\"tab\" data-bs-target=\"#nav-profile\" type=\"button\" role=\"tab\" aria-controls=\"nav-profile\" aria-selected=\"false\">Todas</button>" +
            "</div></nav>";

        /// <summary>
        /// Seven columns, in the same order as the cells TablaConvocatorias writes for each row.
        /// </summary>
        private const string encabezadoTabla =
            "<thead><tr><th scope=\"col\">Item</th>\n" +
            "<th scope=\"col\">Convocatoria</th>\n" +
            "<th scope=\"col\">Periodo</th>\n" +
            "<th scope=\"col\">Fechas</th>\n" +
            "<th scope=\"col\">Categoría</th>\n" +
            "<th scope=\"col\">Plazas</th>\n" +
            "<th scope=\"col\">Habilitado</th></tr></thead>";

        /// <summary>
        /// Sequence numbers are fixed per call site so Blazor's diff can match frames between
        /// renders. The two tables open their own regions at 19 and 27, so their inner numbers do
        /// not clash with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TitlePage>(0);
            builder.AddAttribute(1, "Titulo", "Gestión de convocatorias");
            builder.AddAttribute(2, "Ira", "/");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "custom btn btn-warning mb-4 ms-2");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleNuevo));
            builder.AddContent(8, "Nueva convocatoria");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(9, menuPestanas);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "tab-content");
            builder.AddAttribute(12, "id", "nav-tabContent");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "tab-pane fade show active");
            builder.AddAttribute(15, "id", "nav-home");
            builder.AddAttribute(16, "role", "tabpanel");
            builder.AddAttribute(17, "aria-labelledby", "nav-home-tab");
            builder.AddAttribute(18, "tabindex", "0");
            // A null array, before loading or after a failed request, shows the message just like
            // an empty one.
            if (convopen != null && convopen.Length != 0)
            {
                TablaConvocatorias(builder, 19, convopen, ref j, "flexSwitchCheckDefault1");
            }
            else
            {
                builder.AddMarkupContent(20, "<p>No hay convocatorias abiertas</p>");
            }
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "tab-pane fade");
            builder.AddAttribute(23, "id", "nav-profile");
            builder.AddAttribute(24, "role", "tabpanel");
            builder.AddAttribute(25, "aria-labelledby", "nav-profile-tab");
            builder.AddAttribute(26, "tabindex", "1");
            if (convo != null && convo.Length != 0)
            {
                TablaConvocatorias(builder, 27, convo, ref i, "flexSwitchCheckDefault2");
            }
            else
            {
                builder.AddMarkupContent(28, "<p>No hay convocatorias</p>");
            }
            builder.CloseElement();

            builder.CloseElement();

            // IsShowing is read from the field on each render. When the dialog's own close button
            // hides it, OnAfterHide runs CerrarModal so the field stays in step.
            builder.OpenComponent<Dialog>(29);
            builder.AddAttribute(30, "Size", size);
            builder.AddAttribute(31, "Centered", isCentered);
            builder.AddAttribute(32, "IsShowing", isShowing);
            builder.AddAttribute(33, "Animation", animation);
            builder.AddAttribute(34, "OnAfterHide", EventCallback.Factory.Create<DialogAfterHideEventArgs>(this, CerrarModal));
            builder.AddAttribute(35, "ChildContent", new RenderFragment(ContenidoDialogo));
            builder.CloseComponent();
        }

        private void TablaConvocatorias(RenderTreeBuilder builder, int secuencia, Convocatoria[] lista, ref int contador, string idSwitch)
        {
            // The region gives the table its own sequence-number space, which lets both tabs call
            // this method with numbers starting at 0.
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "table");
            builder.AddAttribute(1, "class", "table table-hover");
            builder.AddMarkupContent(2, encabezadoTabla);
            builder.OpenElement(3, "tbody");
            // Reset before counting, so a re-render restarts numbering at 1 instead of continuing
            // from the previous total.
            contador = 0;
            foreach (var cv in lista)
            {
                contador++;
                builder.OpenElement(4, "tr");
                builder.AddAttribute(5, "class", "cursor-pointer");
                // The lambda captures this iteration's cv, so each row opens its own item. The
                // callback's receiver is this page, so it re-renders after VerDetalles returns.
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => VerDetalles(cv)));

                builder.OpenElement(7, "th");
                builder.AddAttribute(8, "scope", "row");
                builder.AddContent(9, contador);
                builder.CloseElement();

                builder.OpenElement(10, "td");
                builder.AddContent(11, cv.Nomb_convo);
                builder.CloseElement();

                builder.OpenElement(12, "td");
                builder.AddContent(13, cv.Periodo);
                builder.CloseElement();

                builder.OpenElement(14, "td");
                builder.AddContent(15, cv.Fini_convo);
                builder.AddContent(16, " - ");
                builder.AddContent(17, cv.Ffin_convo);
                builder.CloseElement();

                builder.OpenElement(18, "td");
                builder.AddContent(19, cv.Desc_cat);
                builder.CloseElement();

                builder.OpenElement(20, "td");
                builder.AddContent(21, cv.CantPlazas);
                builder.CloseElement();

                builder.OpenElement(22, "td");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "form-check form-switch");
                builder.OpenElement(25, "input");
                builder.AddAttribute(26, "class", "form-check-input");
                // An attribute with no value renders as a bare disabled, so the switch only
                // displays Enabled and cannot be toggled here.
                builder.AddAttribute(27, "disabled");
                builder.AddAttribute(28, "type", "checkbox");
                // Blazor drops a boolean attribute whose value is false, so only enabled items
                // show a checked switch.
                builder.AddAttribute(29, "checked", cv.Enabled);
                builder.AddAttribute(30, "role", "switch");
                builder.AddAttribute(31, "id", idSwitch);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Header shows tituloModal, and the body passes cvtoria and CerrarModal to FormConvo. The
        /// footer button also calls CerrarModal, so every close path ends in a reload.
        /// </summary>
        private void ContenidoDialogo(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DialogHeader>(0);
            builder.AddAttribute(1, "ShowClose", true);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(b =>
            {
                b.OpenElement(0, "h4");
                b.AddContent(1, tituloModal);
                b.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DialogBody>(3);
            builder.AddAttribute(4, "ChildContent", new RenderFragment(b =>
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", "container text-start");
                b.OpenComponent<FormConvo>(2);
                b.AddAttribute(3, "cvtoria", cvtoria);
                b.AddAttribute(4, "CerrarModal", EventCallback.Factory.Create(this, CerrarModal));
                b.CloseComponent();
                b.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DialogFooter>(5);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(b =>
            {
                b.OpenElement(0, "button");
                b.AddAttribute(1, "type", "button");
                b.AddAttribute(2, "class", "btn btn-secondary");
                b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CerrarModal));
                b.AddContent(4, "Cerrar");
                b.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Blazor renders once while this await is pending, so the tabs first show their empty
        /// messages and fill in when GetConvo finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await GetConvo();
        }

        /// <summary>
        /// Only assigns dialog state. The re-render from the row's event callback then opens the
        /// dialog with this item.
        /// </summary>
        public async void VerDetalles(Convocatoria cv)
        {
            tituloModal = "Detalles de la convocatoria";

            size = DialogSize.Medium;
            isCentered = true;
            animation = DialogAnimation.Scale;
            isShowing = true;
            cvtoria = cv;
        }

        /// <summary>
        /// Builds an empty item whose window starts today and ends 30 days later. AddDays rolls
        /// month and year boundaries over correctly.
        /// </summary>
        public async Task HandleNuevo()
        {
            tituloModal = "Nueva convocatoria";

            size = DialogSize.Medium;
            isCentered = true;
            animation = DialogAnimation.Scale;
            isShowing = true;
            cvtoria = new Convocatoria();
            cvtoria.Desc_convo = "";
            cvtoria.Nomb_convo = "";
            // In a custom format string '/' is replaced by the current culture's date separator,
            // so the text is not fixed to slashes.
            cvtoria.Fini_convo = DateTime.Now.ToString("yyyy/MM/dd");
            cvtoria.Ffin_convo = DateTime.Now.AddDays(30).ToString("yyyy/MM/dd");

        }
        /// <summary>
        /// Clearing isShowing first keeps the next render from reopening the dialog. The reload
        /// then shows any change the form saved.
        /// </summary>
        public async Task CerrarModal()
        {
            isShowing= false;
            await GetConvo();
        }

        /// <summary>
        /// The two requests are independent. The second runs even if the first failed, so one call
        /// can show two error alerts.
        /// </summary>
        public async Task GetConvo()
        {
            var responseHTTP = await api.Get<Token, Respuesta>("https://convo.example/apiconvo/api/convocatoria");
            if (responseHTTP.Error)
            {
                var message = await responseHTTP.ObtenerMensajeError();
                await swal.FireAsync("Error", message, SweetAlertIcon.Error);
            }
            else
            {
                if (responseHTTP.Response?.data != null)
                {
                    // data is turned back into JSON text with ToString and parsed as a
                    // Convocatoria array.
                    convopen = JsonConvert.DeserializeObject<Convocatoria[]>(responseHTTP.Response?.data?.ToString());
                }
            }
            var responseHTTP2 = await api.Get<Token, Respuesta>("https://convo.example/apiconvo/api/convocatoria/all");
            if (responseHTTP2.Error)
            {
                var message = await responseHTTP2.ObtenerMensajeError();
                await swal.FireAsync("Error", message, SweetAlertIcon.Error);
            }
            else
            {
                if (responseHTTP2.Response?.data != null)
                {
                    convo = JsonConvert.DeserializeObject<Convocatoria[]>(responseHTTP2.Response?.data?.ToString());
                }
            }
        }
    }
}
