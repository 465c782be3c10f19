/*
 * Shows one job opening ("plaza") and lets the user apply to it, with the page's markup built by
 * hand in code. On first load the component fetches the opening through the injected API, takes
 * the first element of the returned JSON array, then clears the `loader` flag. The render tree
 * reads the shared `loader` and `plaza` fields and draws one of three states: a loading spinner, a
 * not-found message, or the details with an apply action. `Postularse` confirms with a SweetAlert
 * dialog, posts the application, and on success fetches the opening again so the page redraws with
 * its new applied state.
 */
using convoview.Auxiliar;
using convoview.Services;
using convoview.Shared;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace convoview.Pages
{
    [Route("/detalles/plaza/{idPlaza}")]
    public class ViewPlaza : ComponentBase
    {
        public int i;
        public Plaza? plaza;
        [Parameter]
        public string? idPlaza { get; set; }

        /// <summary>
        /// `loader` and `plaza` pick the state to draw. Sequence numbers are fixed per source
        /// position. The `AddDetail` blocks start at steps of 10 (20 to 80), and each uses five
        /// numbers, so the last one, 80 to 84, stays below 90.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Reached only once loading is finished and a plaza was found.
            if (!loader && plaza != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "container text-start mt-5");

                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "row gap-4");

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "col-12");
                builder.AddMarkupContent(6, "<small class=\"fw-bold text-muted\">Plaza:</small>");
                builder.OpenElement(7, "h3");
                builder.AddContent(8, plaza.Nomb_plaza);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(9, "<div class=\"col-12\"><hr></div>");

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "col-12");
                builder.OpenElement(12, "div");
                builder.AddAttribute(13, "class", "row");
                AddDetail(builder, 20, "CONTRATO", plaza.Desc_contrato);
                AddDetail(builder, 30, "DEDICACIÓN", plaza.Desc_dedi);
                AddDetail(builder, 40, "CATEGORÍA", plaza.Desc_pcat);
                AddDetail(builder, 50, "CIUDAD", plaza.Ciudad);
                AddDetail(builder, 60, "PERIODO", plaza.Periodo);
                AddDetail(builder, 70, "CONVOCATORIA", plaza.Nomb_convo);
                AddDetail(builder, 80, "SALARIO", plaza.Sala_plaza);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(90, "<div class=\"col-12\"><hr></div>");

                builder.OpenElement(91, "div");
                builder.AddAttribute(92, "class", "col-12");
                builder.OpenElement(93, "p");
                // The cast to `MarkupString` makes Blazor insert the description as raw HTML, so
                // tags in `Desc_plaza` are kept instead of being shown as text.
                builder.AddContent(94, (MarkupString)plaza.Desc_plaza);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                // The `EsPostulado` value picks the action. Null shows a link to the help page and
                // "1" shows a link to the user's applications. Any other value, for example "0",
                // shows the apply button.
                if (plaza.EsPostulado == null)
                {
                    builder.AddMarkupContent(100, "<div class=\"row mt-4\"><div class=\"col text-end\"><a href=\"help\" class=\"btn btn-primary rounded-pill px-3\">¿Cómo postularse?</a></div></div>");
                }
                else if (plaza.EsPostulado == "1")
                {
                    builder.AddMarkupContent(101, "<div class=\"row\"><div class=\"col text-end\"><a href=\"myapplications\" class=\"btn btn-success rounded-pill px-3\">POSTULADO</a></div></div>");
                }
                else
                {
                    builder.OpenElement(102, "div");
                    builder.AddAttribute(103, "class", "row");
                    builder.OpenElement(104, "div");
                    builder.AddAttribute(105, "class", "col text-end");
                    builder.OpenElement(106, "button");
                    builder.AddAttribute(107, "class", "btn btn-primary");
                    // The lambda reads the `plaza` field when the button is clicked, so it uses
                    // whatever object `GetPlaza` last stored.
                    builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Postularse(plaza.Id_plaza, plaza.Nomb_plaza, plaza.IdConvo)));
                    builder.AddContent(109, "POSTULARME");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                return;
            }

            // Loading has finished but `GetPlaza` returned null. That happens after an API error
            // or an empty or unparsable array.
            if (!loader && plaza == null)
            {
                builder.AddMarkupContent(110, "<div class=\"mt-5 pt-5 text-center\"><p>No se encontró plaza</p></div>");
                return;
            }

            // Shown while `loader` is still true, which is the case before `OnInitializedAsync`
            // completes.
            builder.OpenComponent<Loader>(111);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses the numbers `sequence` through `sequence + 4`, so callers must space their start
        /// values at least five apart. The label is joined into markup as it is, while `value` goes
        /// through `AddContent` and is rendered as encoded text.
        /// </summary>
        private static void AddDetail(RenderTreeBuilder builder, int sequence, string label, object? value)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col-6 col-md-4 col-lg-3");
            builder.AddMarkupContent(sequence + 2, "<span class=\"fw-bold\">" + label + "</span>");
            builder.OpenElement(sequence + 3, "p");
            builder.AddContent(sequence + 4, value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// `loader` turns false only after `GetPlaza` returns. If `GetPlaza` throws, this line is
        /// never reached and `loader` stays true.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            plaza = await GetPlaza();

            loader = false;
        }

        
        /// <summary>
        /// Returns null when the API reports an error or the array is empty. If there is no error
        /// but `Response` is null, the empty `Plaza` created below is returned instead of null, and
        /// the details view is drawn with blank fields.
        /// </summary>
        public async Task<Plaza> GetPlaza()
        {
            Plaza resultado = new Plaza();

            var httpResponse = await api.GetPlaza("https://convocatorias.example/apiconvo/api/plaza/view/"+idPlaza);
            if (httpResponse.Error)
            {
                error = await httpResponse.ObtenerMensajeError();
                await swal.FireAsync("Error", error, SweetAlertIcon.Error);
                resultado = null;
            }
            else if (httpResponse.Response != null)
            {
                // `plds?.Length > 0` is false both when deserialization yields null and when the
                // array is empty, so both cases fall to the else branch.
                Plaza[]? plds = JsonConvert.DeserializeObject<Plaza[]>(httpResponse.Response.ToString());
                if (plds?.Length > 0)
                {
                    resultado = plds[0];

                }
                else
                {
                    resultado = null;
                }
            }

            return resultado;
        }


        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        private SweetAlertService swal { get; set; }
        [Inject]
        private IApiConvo api { get; set; }
        [Inject]
        private ILogger<ViewPlaza> Logger { get; set; }
        /// <summary>
        /// Starts true so that the first render, before the fetch finishes, shows the `Loader`
        /// component.
        /// </summary>
        public bool loader = true;
        private string error = "";

        Respuesta resp = new Respuesta();


        /// <summary>
        /// funcion de postulacion a plaza
        /// </summary>
        public async Task Postularse(string id_plaza, string nomb_plaza, string id_convo)
        {
            // Auto-close time of the success alert in milliseconds, passed as its `Timer`.
            int duracion = 3000;


            // The opening's name is HTML-encoded before it is placed in the dialog's `Html`
            // content.
            var options = new SweetAlertOptions
            {
                Position = SweetAlertPosition.Center,
                Icon = SweetAlertIcon.Question,
                Title = "Confirmar postulación",
                Text = "¿Está seguro de postularse?",
                Html = "<p>¿Está seguro de postularse?</p>" +
                        "<p>" + System.Net.WebUtility.HtmlEncode(nomb_plaza) + "</p>",
                ConfirmButtonText = "Aceptar",
                CancelButtonText = "Cancelar",
                ShowCancelButton = true,
                ShowConfirmButton = true,
            };

            var instance = await swal.FireAsync(options);

            // Nothing is sent unless the user presses the confirm button. Cancelling or dismissing
            // the dialog ends the method.
            if (instance.IsConfirmed)
            {

                // Builds a one-key JSON body. For example, an id of "15" produces `{"idplaza":
                // "15"}`.
                string data = @"{
    ""idplaza"": """ + id_plaza + @"""
}";



                var httpResponse = await api.Post<Token, Respuesta>("https://convocatorias.example/apiconvo/api/curriculum/postular", data);

                if (!httpResponse.Error)
                {
                    // The server's `data` value "1" counts as a successful application. Any other
                    // value is handled as the case where no CV has been registered.
                    if (httpResponse.Response.data.ToString() == "1")
                    {
                        var options3 = new SweetAlertOptions
                        {
                            Position = SweetAlertPosition.Center,
                            Icon = SweetAlertIcon.Success,
                            Title = "Postulación",
                            Text = "Se ha postulado corectamente a la plaza: " + nomb_plaza,
                            ShowConfirmButton = false,

                            Timer = duracion
                        };

                        await swal.FireAsync(options3);

                        // Fetching again updates `EsPostulado`, so after this event handler
                        // finishes, the re-render replaces the button with the "POSTULADO" link.
                        plaza = await GetPlaza();

                        
                    }
                    else
                    {
                        var options3 = new SweetAlertOptions
                        {
                            Position = SweetAlertPosition.Center,
                            Icon = SweetAlertIcon.Warning,
                            Title = "Espere",
                            Text = "No se puede postular porque no ha registrado una hoja de vida",
                            ShowConfirmButton = true,
                            ShowCloseButton = true,
                            ConfirmButtonText = "Ir a registrar hoja de vida"

                        };

                        var instance2 = await swal.FireAsync(options3);

                        if (instance2.IsConfirmed)
                        {
                            // Moves to the upload page for this call's `id_convo` inside the app,
                            // without a full page reload, and adds a history entry.
                            navigationManager.NavigateTo("/upload/" + id_convo, false, false);
                        }
                    }

                }
                else
                {
                    // On a failed request, the error message taken from the response is shown in
                    // an error alert and the page state is left unchanged.
                    await swal.FireAsync("Error", await httpResponse.ObtenerMensajeError(), SweetAlertIcon.Error);
                }

            }
        }
    }
}
