/*
 * Loads the positions of one call (grouped by category) from the remote API and renders them as
 * Bootstrap accordions, with a button to apply to each open position. OnInitializedAsync runs
 * GetPlazas, which fills plzs, cp, nombConvo and detailConvo. BuildRenderTree reads those fields
 * and hands each position to PintarPlaza, passing its position through the shared field i, which
 * getClass combines with cp. Postularse asks for confirmation, posts the application and, on
 * success, calls GetPlazas again so the page redraws with the new state. Whether all is null
 * selects the endpoint and which action each position shows.
 */
using convoview.Auxiliar;
using convoview.Services;
using convoview.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CurrieTechnologies.Razor.SweetAlert2;

namespace convoview.Pages
{
    /// <summary>
    /// The optional second segment fills all; the code only tests whether it is null and never
    /// reads its value.
    /// </summary>
    [Route("/detalles/{idConvo}")]
    [Route("/detalles/{idConvo}/{all}")]
    //  /detalles/43
    //  /detalles/43/123r312

    public class ConvoDetalles : ComponentBase
    {
        /// <summary>
        /// Interpolated into both API URLs and into the /upload redirect after a failed
        /// application.
        /// </summary>
        [Parameter]
        public string idConvo { get; set; }

        [Inject]
        private NavigationManager navigationManager { get; set; }

        [Inject]
        private SweetAlertService swal { get; set; }
        /// <summary>
        /// A null value selects the open-positions endpoint and the apply buttons; a non-null value
        /// selects the "all" endpoint, where non-applied positions show as closed.
        /// </summary>
        [Parameter]
        public string all { get; set; } = "";

        [Inject]
        private IApiConvo api { get; set; }

        [Inject]
        private ILogger<ConvoDetalles> Logger { get; set; }

        /// <summary>
        /// Overwritten for every category in GetPlazas, so the first position of the last category
        /// decides the text.
        /// </summary>
        public string detailConvo { get; set; }

        public string nombConvo { get; set; }
        /// <summary>
        /// Index of the position being drawn within its category; BuildRenderTree resets it per
        /// category and increments it after each PintarPlaza call.
        /// </summary>
        public int i;
        /// <summary>
        /// Until this completes, plzs stays null and BuildRenderTree shows the loader.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            plzs = await GetPlazas();
        }

        /// <summary>
        /// Null means not loaded yet (loader shown), empty means the request finished with nothing
        /// to show.
        /// </summary>
        public List<CatPlaza> plzs;

        /// <summary>
        /// Deserialized category array, kept so getClass can count categories.
        /// </summary>
        private CatPlaza[] cp;
        private string error = "";
        private Respuesta resp = new Respuesta();

        /// <summary>
        /// Returns an empty list both on an HTTP error (after showing its message) and when data is
        /// null, so either case renders "No hay plazas disponibles". The non-null all branch uses
        /// the two-type-argument Get overload.
        /// </summary>
        public async Task<List<CatPlaza>> GetPlazas()
        {

            List<CatPlaza> cplazas = new List<CatPlaza>();
            HttpResponseWrapper<Respuesta> plzd;
            if (all==null)
            {
                plzd = await api.Get<Respuesta>($"https://convocatorias.example/apiconvo/api/convocatoria/plazas/{idConvo}");
            } else
            {
                 plzd = await api.Get<Token, Respuesta>($"https://convocatorias.example/apiconvo/api/convocatoria/all/plazas/{idConvo}");
            }
            if (plzd.Error)
            {
                error = await plzd.ObtenerMensajeError();
                await swal.FireAsync("Error", error, SweetAlertIcon.Error);
            }
            else
            {
                if (plzd.Response.data != null)
                {
                    // data is turned back into JSON text and parsed into CatPlaza[] because the
                    // response carries it untyped.
                    cp = JsonConvert.DeserializeObject<CatPlaza[]>(plzd.Response.data.ToString());
                    foreach (CatPlaza cv in cp)
                    {
                        cplazas.Add(cv);
                        // Indexes Plazas[0], so every category returned must hold at least one
                        // position.
                        nombConvo = cv.Plazas[0].Nomb_convo.ToString();
                        detailConvo = cv.Plazas[0].Desc_convo;
                    }
                }
            }
            return cplazas;

        }

        /// <summary>
        /// With exactly one category every call returns className. With more, index becomes
        /// index+1, which is at least 1 for the non-negative i passed in, so optionalClass comes
        /// back: e.g. 3 categories, i=0 gives 1 and "collapsed". cp must already be set, which
        /// holds because this is only reached when plzs is non-empty.
        /// </summary>
        public string getClass(int index, string className, string optionalClass = "")
        {
            index = cp.Length == 1 ? 0 : index + 1;
            return index == 0 ? className : optionalClass;
        }

        /// <summary>
        /// Shows a confirmation dialog, then posts the position id. A data value of "1" means
        /// success and reloads the list; any other value is treated as a missing CV and offers to
        /// navigate to the upload page. An HTTP error shows the server message.
        /// </summary>
        public async Task Postularse(string id_plaza, string nomb_plaza)
        {
            int timer = 3000;
            var sweetAlertOptions = new SweetAlertOptions();
            sweetAlertOptions.Position = SweetAlertPosition.Center;
            sweetAlertOptions.Icon = SweetAlertIcon.Question;
            sweetAlertOptions.Title = "Confirmar postulación";
            sweetAlertOptions.Text = "¿Está seguro de postularse?";
            // Html takes precedence over Text in the dialog; the position name is HTML-encoded
            // before being placed in the markup.
            sweetAlertOptions.Html = $"<p>¿Está seguro de postularse?</p><p>{System.Net.WebUtility.HtmlEncode(nomb_plaza)}</p>";
            sweetAlertOptions.ConfirmButtonText = "Aceptar";
            sweetAlertOptions.CancelButtonText = "Cancelar";
            sweetAlertOptions.ShowCancelButton = true;
            sweetAlertOptions.ShowConfirmButton = true;

            var result = await swal.FireAsync(sweetAlertOptions);
            if (result.IsConfirmed)
            {
                // Request body is a single-property JSON object holding the position id.
                var json = @"{
    ""idplaza"": """ + id_plaza + @"""
}";
                var postula = await api.Post<Token, Respuesta>("https://convocatorias.example/apiconvo/api/curriculum/postular", json);
                if (!postula.Error)
                {
                    // Only the exact string "1" counts as success; e.g. "0" or any other value
                    // falls into the CV-missing branch.
                    if (postula.Response.data.ToString() == "1")
                    {
                        sweetAlertOptions = new SweetAlertOptions();
                        sweetAlertOptions.Position = SweetAlertPosition.Center;
                        sweetAlertOptions.Icon = SweetAlertIcon.Success;
                        sweetAlertOptions.Title = "Postulación";
                        sweetAlertOptions.Text = $"Se ha postulado corectamente a la plaza: {nomb_plaza}";
                        sweetAlertOptions.ShowConfirmButton = false;
                        sweetAlertOptions.Timer = timer;
                        await swal.FireAsync(sweetAlertOptions);
                        // Reloading refreshes EsPostulado, so the button for this position turns
                        // into the POSTULADO link on the next render.
                        plzs = await GetPlazas();
                    }
                    else
                    {

                        sweetAlertOptions = new SweetAlertOptions();
                        sweetAlertOptions.Position = SweetAlertPosition.Center;
                        sweetAlertOptions.Icon = SweetAlertIcon.Warning;
                        sweetAlertOptions.Title = "Espere";
                        sweetAlertOptions.Text = $"No se puede postular porque no ha registrado una hoja de vida";
                        sweetAlertOptions.ShowConfirmButton = true;
                        sweetAlertOptions.ShowCloseButton = true;
                        sweetAlertOptions.ConfirmButtonText = "Ir a registrar hoja de vida";
                        result = await swal.FireAsync(sweetAlertOptions);
                        if (result.IsConfirmed)
                        {
                            // Stays inside the app (no forced reload) and adds a history entry
                            // instead of replacing the current one.
                            navigationManager.NavigateTo($"/upload/{idConvo}", false, false);
                        }
                    }
                }
                else
                {
                    await swal.FireAsync("Error", await postula.ObtenerMensajeError(), SweetAlertIcon.Error);
                }
            }
        }

        /// <summary>
        /// Renders the title and description, then one of three states from plzs: categories, a
        /// "none available" message, or the loader while plzs is still null.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TitlePage>(0);
            builder.AddAttribute(1, "Titulo", nombConvo);
            builder.AddAttribute(2, "Ira", "/");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mb-5 text-muted");
            builder.AddMarkupContent(5, "<b><small>Descripción</small></b>\n");
            builder.OpenElement(6, "p");
            builder.AddContent(7, detailConvo);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(8, "<div class=\"mb-4 mt-34\"><div class=\"ps-3 pe-5 bg-warning py-3 d-inline rounded-pill bg-opacity-25 rounded-start border-start border-5 border-warning\"><span>Plazas disponibles en esta convocatoria</span></div></div>");

            // A null plzs makes both comparisons false, which is what routes the initial render to
            // the loader.
            if (plzs?.Count > 0)
            {
                foreach (CatPlaza categoria in plzs)
                {
                    // Resets the per-category index read by getClass inside PintarPlaza.
                    i = 0;
                    builder.AddMarkupContent(9, "<br>\n");
                    builder.OpenElement(10, "h5");
                    builder.AddAttribute(11, "class", "text-muted mb-3");
                    builder.AddContent(12, categoria.NombCat);
                    builder.CloseElement();

                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", "accordion accordion-flush mb-5");
                    // This id is the data-bs-parent target of every panel in the category, so
                    // opening one position collapses the others in the same group.
                    builder.AddAttribute(15, "id", "a" + categoria.IdCat);
                    foreach (Plaza plaza in categoria.Plazas)
                    {
                        PintarPlaza(builder, plaza, categoria.IdCat);
                        i++;
                    }
                    builder.CloseElement();
                }
            }
            else if (plzs?.Count == 0)
            {
                builder.AddMarkupContent(16, "<p>No hay plazas disponibles</p>");
            }
            else
            {
                builder.OpenComponent<Loader>(17);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Draws one accordion item: a header button whose data-bs-target points at the panel id
        /// (the position id), a grid of fields, the raw-HTML description, and an action row chosen
        /// from all and EsPostulado. It opens four elements that stay open until the closing calls
        /// at the end.
        /// </summary>
        private void PintarPlaza(RenderTreeBuilder builder, Plaza plaza, string idCat)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "accordion-item");

            builder.OpenElement(22, "h2");
            builder.AddAttribute(23, "class", "accordion-header");
            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "class", "accordion-button " + getClass(i, "", "collapsed"));
            builder.AddAttribute(27, "type", "button");
            builder.AddAttribute(28, "data-bs-toggle", "collapse");
            builder.AddAttribute(29, "data-bs-target", "#" + plaza.Id_plaza);
            builder.AddAttribute(30, "aria-expanded", "false");
            builder.AddAttribute(31, "aria-controls", plaza.Id_plaza);
            builder.AddMarkupContent(32, "<span class=\"text-warning me-2 oi oi-media-record\" aria-hidden=\"true\"></span>\n");
            builder.AddContent(33, plaza.Nomb_plaza);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "id", plaza.Id_plaza);
            builder.AddAttribute(36, "class", "accordion-collapse collapse");
            builder.AddAttribute(37, "data-bs-parent", "#a" + idCat);
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "accordion-body bg-light pb-4 mb-3");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "container text-start");
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "row gap-4");

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "col-12");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "row");

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "col-6 col-md-4 col-lg-3");
            builder.AddMarkupContent(50, "<span class=\"fw-bold\">PLAZA</span><br>\n");
            builder.OpenElement(51, "a");
            builder.AddAttribute(52, "href", "/detalles/plaza/" + plaza.Id_plaza);
            builder.AddContent(53, plaza.Nomb_plaza);
            builder.CloseElement();
            builder.CloseElement();

            // Labels and values shown as identical columns; the loop reuses the same sequence
            // numbers for each entry.
            var datos = new (string Titulo, object Valor)[]
            {
                ("SALARIO", plaza.Sala_plaza),
                ("CONTRATO", plaza.Desc_contrato),
                ("DEDICACIÓN", plaza.Desc_dedi),
                ("CATEGORÍA", plaza.Desc_pcat),
                ("CIUDAD", plaza.Ciudad),
                ("PERIODO", plaza.Periodo),
                ("CONVOCATORIA", plaza.Nomb_convo)
            };
            foreach (var dato in datos)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "col-6 col-md-4 col-lg-3");
                builder.AddMarkupContent(56, "<span class=\"fw-bold\">" + dato.Titulo + "</span>\n");
                builder.OpenElement(57, "p");
                builder.AddContent(58, dato.Valor);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(59, "<div class=\"col-12\"><hr></div>\n");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "col-12");
            builder.OpenElement(62, "p");
            // The description is inserted as raw markup, not encoded text.
            builder.AddContent(63, (MarkupString)plaza.Desc_plaza);
            builder.CloseElement();
            builder.CloseElement();

            // Closes the "row gap-4" grid so the action row below sits directly inside the
            // container.
            builder.CloseElement();

            // Outcomes: all null with EsPostulado "1" gives the POSTULADO link; all null with any
            // other non-null value gives the apply button; all non-null with "1" gives POSTULADO;
            // all null with EsPostulado null gives the help link; anything else gives the disabled
            // closed button.
            if (plaza.EsPostulado != null && all == null)
            {
                if (plaza.EsPostulado == "1")
                {
                    builder.AddMarkupContent(64, "<div class=\"row\"><div class=\"col text-end\"><a href=\"myapplications\" class=\"btn btn-success rounded-pill px-3\">POSTULADO</a></div></div>");
                }
                else
                {
                    builder.OpenElement(65, "div");
                    builder.AddAttribute(66, "class", "row");
                    builder.OpenElement(67, "div");
                    builder.AddAttribute(68, "class", "col text-end");
                    builder.OpenElement(69, "button");
                    builder.AddAttribute(70, "class", "btn btn-primary");
                    // The lambda captures this position's id and name, so each button applies to
                    // its own position.
                    builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Postularse(plaza.Id_plaza, plaza.Nomb_plaza)));
                    builder.AddContent(72, "POSTULARME");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else if (all != null && plaza.EsPostulado == "1")
            {
                builder.AddMarkupContent(73, "<div class=\"row mt-4\"><div class=\"col text-end\"><a href=\"myapplications\" class=\"btn btn-success rounded-pill px-3\">POSTULADO</a></div></div>");
            }
            else if (all == null)
            {
                builder.AddMarkupContent(74, "<div class=\"row mt-4\"><div class=\"col text-end\"><a href=\"help\" class=\"btn btn-primary rounded-pill px-3\">¿Cómo postularse?</a></div></div>");
            }
            else
            {
                builder.AddMarkupContent(75, "<div class=\"row mt-4\"><div class=\"col text-end\"><button disabled class=\"btn btn-primary\">Convocatoria / Plaza Cerrada</button></div></div>");
            }

            // Closes the container, accordion body, collapse panel and accordion item opened
            // earlier in this method.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
