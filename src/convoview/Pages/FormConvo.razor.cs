/*
 * Blazor form component that creates, edits or deletes the convocatoria record held in the cvtoria
 * parameter through REST calls on the injected IApiConvo service. On initialization it parses the
 * record's two date strings into the fini and ffin fields, then loads the period, category and
 * department lists that feed three select boxes. BuildRenderTree draws an EditForm bound to
 * cvtoria and to those date fields, and uses Id_convo to decide whether the record is new, which
 * sets the nuevo flag HandleValidSubmit reads to choose POST or PUT. A successful save or delete
 * shows a timed SweetAlert and then invokes CerrarModal so the parent can close the dialog.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Data;
using System.Globalization;
using System.Linq.Expressions;
using convoview.Services;
using convoview.Auxiliar;
using Newtonsoft.Json;

namespace convoview.Pages
{
    /// <summary>
    /// Rendering is written by hand in BuildRenderTree rather than in markup, so every element,
    /// attribute and event handler the user sees is declared there with explicit sequence numbers.
    /// </summary>
    public class FormConvo : ComponentBase
    {
        /// <summary>
        /// Shows every error, success and confirmation dialog; success dialogs set a Timer and hide
        /// the confirm button so they close on their own.
        /// </summary>
        [Inject]
        private SweetAlertService swal {get;set;}
        /// <summary>
        /// Record being edited; inputs write straight into this instance, so edits change it in
        /// place even before saving. A null Id_convo marks it as new, and its Fini_convo and
        /// Ffin_convo must be strings in yyyy/MM/dd form.
        /// </summary>
        [Parameter]
        public Auxiliar.Convocatoria cvtoria { get; set; }

        /// <summary>
        /// Invoked only after a successful create, update or delete, and only once the awaited
        /// success alert has returned.
        /// </summary>
        [Parameter]
        public EventCallback CerrarModal { get; set; }
        /// <summary>
        /// Performs the GET, POST, PUT and DELETE calls; each result exposes Error, an
        /// HttpResponseMessage, and ObtenerMensajeError for the error text.
        /// </summary>
        [Inject]
        private IApiConvo api { get; set; }

        /// <summary>
        /// Period values from column 0 of the first table returned by the periods endpoint; each
        /// one is both the option value and its label.
        /// </summary>
        private List<string> periodo = new List<string>();
        /// <summary>
        /// Category id to display name, from columns 0 and 1; ids become option values.
        /// Dictionary.Add throws ArgumentException on a duplicate id.
        /// </summary>
        private Dictionary<string, string> categoria = new Dictionary<string, string>();
        /// <summary>
        /// Department id to display name, filled the same way as categoria.
        /// </summary>
        private Dictionary<string, string> departamento = new Dictionary<string, string>();

        

        /// <summary>
        /// Loads reference data when the component starts. The three GETs run one after another; if
        /// any reports Error, a single alert is shown and all three lists stay empty, so the
        /// selects keep their Cargando... placeholder. Otherwise each list is filled on its own,
        /// and a missing data payload shows its own alert, so up to three alerts can appear in
        /// turn.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Runs before the first await so fini and ffin already hold the record's dates when
            // Blazor renders while the GETs are pending.
            AjustarFechas();

            // Placeholders only; each is replaced by the deserialized result when its payload is
            // present.
            DataSet perio = new DataSet();
            DataSet cate = new DataSet();
            DataSet depa = new DataSet();
            var ret = await api.Get<Token, Respuesta>("https://api.example/apiconvo/api/gestion/periodos");
            var retcat = await api.Get<Token, Respuesta>("https://api.example/apiconvo/api/gestion/categorias");
            var retdepart = await api.Get<Token, Respuesta>("https://api.example/apiconvo/api/gestion/departamentos");
            if (ret.Error || retcat.Error || retdepart.Error)
            {
                await swal.FireAsync("Error", "Error cargando  datos", SweetAlertIcon.Error);
            }
            else
            {
                if (ret.Response?.data != null)
                {
                    // The payload is turned back into JSON text and read as a DataSet by Json.NET;
                    // only Tables[0] is used, so any further tables are ignored.
                    perio = JsonConvert.DeserializeObject<DataSet>(
                    ret.Response?.data.ToString()
                    );
                    for (int i = 0; i < perio.Tables[0].Rows.Count; i++)
                    {
                        // Only the first column is read; rows are added in payload order, which is
                        // the order the options appear in.
                        periodo.Add(perio.Tables[0].Rows[i][0].ToString());
                    }
                }
                else
                {
                    // Reached when the call reported no error but carried no data; the service's
                    // own message text is shown.
                    var mensajeError = await ret.ObtenerMensajeError();
                    await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                }

                if (retcat.Response?.data != null)
                {
                    cate = JsonConvert.DeserializeObject<DataSet>(
                    retcat.Response?.data.ToString()
                    );
                    for (int i = 0; i < cate.Tables[0].Rows.Count; i++)
                    {
                        // Column 0 is the id later sent as idcategoria, column 1 the label shown
                        // to the user.
                        categoria.Add(cate.Tables[0].Rows[i][0].ToString(), cate.Tables[0].Rows[i][1].ToString());
                    }
                }
                else
                {
                    var mensajeError = await retcat.ObtenerMensajeError();
                    await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                }

                if (retdepart.Response?.data != null)
                {
                    depa = JsonConvert.DeserializeObject<DataSet>(
                    retdepart.Response?.data.ToString()
                    );
                    for (int i = 0; i < depa.Tables[0].Rows.Count; i++)
                    {
                        // Same layout as categories: column 0 is the id sent as iddepart, column 1
                        // the label.
                        departamento.Add(depa.Tables[0].Rows[i][0].ToString(), depa.Tables[0].Rows[i][1].ToString());
                    }
                }
                else
                {
                    var mensajeError = await retdepart.ObtenerMensajeError();
                    await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                }

            }
        }

        /// <summary>
        /// True when the form was rendered for a record with no Id_convo. It is set inside
        /// BuildRenderTree and nothing in this class sets it back to false, so once true the submit
        /// handler posts rather than puts.
        /// </summary>
        private bool nuevo;

        /// <summary>
        /// Dates the two InputDate controls edit. The submit body is built from these, not from
        /// cvtoria's date strings, which keep the values they were loaded with.
        /// </summary>
        private DateTime fini;
        private DateTime ffin;

        /// <summary>
        /// EditForm calls this only after DataAnnotations validation passes. The same JSON body is
        /// built in both modes and sent as POST to the collection or PUT to the record's own URL,
        /// depending on nuevo. A response with Error shows its message; a response without Error
        /// and without a success status shows nothing and leaves the modal open.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            // Milliseconds the success alert stays up before it closes itself and CerrarModal
            // runs.
            var delay = 2000;
            if (nuevo)
            {


                // Body is assembled as text. Name and description go through JsonConvert.ToString,
                // which quotes and escapes them; the name is uppercased first and a null
                // description becomes an empty string. Dates are written as yyyy-MM-dd, periodo,
                // idcategoria and iddepart are placed inside quotes as they are, and enable is the
                // string 1 or 0, so a checked switch sends "enable": "1".
                var content = "{\r\n" +
                    "    \"nomb_convo\": " + JsonConvert.ToString(cvtoria.Nomb_convo.ToUpper()) + ",\r\n" +
                    "    \"desc_convo\": " + JsonConvert.ToString(cvtoria.Desc_convo ?? "") + ",\r\n" +
                    "    \"fini_convo\":" + $"\"{fini.ToString("yyyy-MM-dd")}\"" + ",\r\n" +
                    "    \"ffin_convo\": " + $"\"{ffin.ToString("yyyy-MM-dd")}\"" + ",\r\n" +
                    "    \"periodo\": " + $"\"{cvtoria.Periodo}\"" + ",\r\n" +
                    "    \"idcategoria\": " + $"\"{cvtoria.IdCategoria}\"" + ",\r\n" +
                    "    \"iddepart\": " + $"\"{cvtoria.IdDepart}\"" + ",\r\n" +
                    "    \"enable\": " + $"\"{(cvtoria.Enabled ? "1" : "0")}\"" + "\r\n" +
                    "}";

                // POST to the collection URL creates the record; no id is sent in the body.
                var httpResponse = await api.Post<Token>("https://api.example/apiconvo/api/convo", content);
                if (httpResponse.Error)
                {
                    var mensajeError = await httpResponse.ObtenerMensajeError();
                    await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                }
                else if (httpResponse.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await swal.FireAsync(new SweetAlertOptions
                    {
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Convocatoria creada",
                        Text = "La convocatoria se ha creado correctamente",
                        ShowConfirmButton = false,
                        Timer = delay,  // 2 seconds
                    });

                    // Runs only after the awaited alert returns, so the parent closes the modal
                    // once the message has gone.
                    await CerrarModal.InvokeAsync();
                }
            }
            else
            {

                // Same body as the create branch; the id travels only in the URL.
                var content = "{\r\n" +
                    "    \"nomb_convo\": " + JsonConvert.ToString(cvtoria.Nomb_convo.ToUpper()) + ",\r\n" +
                    "    \"desc_convo\": " + JsonConvert.ToString(cvtoria.Desc_convo ?? "") + ",\r\n" +
                    "    \"fini_convo\":" + $"\"{fini.ToString("yyyy-MM-dd")}\"" + ",\r\n" +
                    "    \"ffin_convo\": " + $"\"{ffin.ToString("yyyy-MM-dd")}\"" + ",\r\n" +
                    "    \"periodo\": " + $"\"{cvtoria.Periodo}\"" + ",\r\n" +
                    "    \"idcategoria\": " + $"\"{cvtoria.IdCategoria}\"" + ",\r\n" +
                    "    \"iddepart\": " + $"\"{cvtoria.IdDepart}\"" + ",\r\n" +
                    "    \"enable\": " + $"\"{(cvtoria.Enabled ? "1" : "0")}\"" + "\r\n" +
                    "}";
                // Id_convo is appended directly after the final slash, so an id of 7 addresses
                // convo/7.
                var httpResponse = await api.Put<Token>("https://api.example/apiconvo/api/convo/" + cvtoria.Id_convo, content);
                if (httpResponse.Error)
                {
                    var mensajeError = await httpResponse.ObtenerMensajeError();
                    await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                }
                else if (httpResponse.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await swal.FireAsync(new SweetAlertOptions
                    {
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Convocatoria actualizada",
                        Text = "La convocatoria se ha actualizado correctamente",
                        ShowConfirmButton = false,
                        Timer = delay,  // 2 seconds
                    });

                    await CerrarModal.InvokeAsync();
                }
            }





        }

        /// <summary>
        /// Asks for confirmation and deletes the record only when the user presses Aceptar;
        /// cancelling sends nothing. It is reachable only from the Eliminar button, which is
        /// rendered only when Id_convo is set.
        /// </summary>
        private async Task HandleEliminar()
        {
            // The delete success alert stays 3000 ms, a second longer than the save alerts.
            var delay = 3000;
            
            var alerta = await swal.FireAsync(new SweetAlertOptions
            {
                Position = SweetAlertPosition.Center,
                Icon = SweetAlertIcon.Question,
                Title = "Confirmar borrado",
                Text = "¿Está seguro de borrar la convocatoria?",
                ConfirmButtonText = "Aceptar",
                CancelButtonText = "Cancelar",
                ShowCancelButton = true,
                ShowConfirmButton = true,

            });

            // IsConfirmed is false for Cancelar or any other dismissal, so no request is made
            // then.
            if (alerta.IsConfirmed)
            {
                // DELETE targets the record URL with the same id suffix as the update.
                var httpResponse = await api.Delete<Token>("https://api.example/apiconvo/api/convo/" + cvtoria.Id_convo);
                if (httpResponse.Error)
                {
                    var mensajeError = await httpResponse.ObtenerMensajeError();
                    await swal.FireAsync("Error", mensajeError, SweetAlertIcon.Error);
                }
                else if (httpResponse.HttpResponseMessage.IsSuccessStatusCode)
                {
                    await swal.FireAsync(new SweetAlertOptions
                    {
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Convocatoria borrada",
                        Text = "La convocatoria se ha eliminado correctamente",
                        ShowConfirmButton = false,
                        Timer = delay,  // 3 seconds
                    });
                    // Closes the modal only after a successful delete; after an error alert the
                    // form stays open.
                    await CerrarModal.InvokeAsync();
                }
            }
        }

        /// <summary>
        /// Parses the record's date strings with the invariant culture and a slash-separated year,
        /// month, day pattern; ParseExact throws FormatException on any other layout and
        /// ArgumentNullException on null. Only OnInitializedAsync calls it, so later changes to the
        /// parameter's date strings are not read again.
        /// </summary>
        private void AjustarFechas()
        {
            fini = DateTime.ParseExact(cvtoria.Fini_convo, "yyyy/MM/dd", CultureInfo.InvariantCulture);
            ffin = DateTime.ParseExact(cvtoria.Ffin_convo, "yyyy/MM/dd", CultureInfo.InvariantCulture);

        }

        /// <summary>
        /// Builds the whole form. Each sequence number marks one place in this code, and loop
        /// iterations reuse the same numbers, which Blazor's diff uses to pair frames between
        /// renders; keep the numbers fixed rather than computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", cvtoria);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            // The ChildContent fragment receives the EditContext; the validator and summary must
            // sit inside it to attach to the form's validation.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                // Applies the data annotation attributes on the record's type; EditForm raises
                // OnValidSubmit only when they pass, and ValidationSummary lists the failures.
                form.OpenComponent<DataAnnotationsValidator>(4);
                form.CloseComponent();
                form.OpenComponent<ValidationSummary>(5);
                form.CloseComponent();

                form.OpenElement(6, "div");
                form.AddAttribute(7, "class", "row");

                form.OpenElement(8, "div");
                form.AddAttribute(9, "class", "mb-3 col-12");
                form.AddMarkupContent(10, "<label for=\"convo_name\" class=\"form-label\">Convocatoria</label>");
                form.OpenComponent<InputText>(11);
                form.AddAttribute(12, "class", "form-control");
                form.AddAttribute(13, "id", "convo_name");
                // Each input gets Value, ValueChanged and ValueExpression, the three parts of a
                // two-way binding; the expression names the field for validation messages, and
                // InputBase throws when it is absent.
                form.AddAttribute(14, "Value", cvtoria.Nomb_convo);
                form.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { cvtoria.Nomb_convo = valor; }));
                form.AddAttribute(16, "ValueExpression", (Expression<Func<string>>)(() => cvtoria.Nomb_convo));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(17, "div");
                form.AddAttribute(18, "class", "mb-3 col-12");
                form.AddMarkupContent(19, "<label for=\"convo_desc\" class=\"form-label\">Descripción</label>");
                form.OpenComponent<InputTextArea>(20);
                form.AddAttribute(21, "class", "form-control");
                form.AddAttribute(22, "id", "convo_desc");
                form.AddAttribute(23, "Value", cvtoria.Desc_convo);
                form.AddAttribute(24, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { cvtoria.Desc_convo = valor; }));
                form.AddAttribute(25, "ValueExpression", (Expression<Func<string>>)(() => cvtoria.Desc_convo));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(26, "div");
                form.AddAttribute(27, "class", "mb-3 col-6");
                form.AddMarkupContent(28, "<label for=\"convo_fini\" class=\"form-label\">Fecha inicio</label>");
                // Bound to the fini field rather than to cvtoria, so the chosen date reaches the
                // record only through the request body on submit.
                form.OpenComponent<InputDate<DateTime>>(29);
                form.AddAttribute(30, "class", "form-control");
                form.AddAttribute(31, "id", "convo_fini");
                form.AddAttribute(32, "Value", fini);
                form.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, valor => { fini = valor; }));
                form.AddAttribute(34, "ValueExpression", (Expression<Func<DateTime>>)(() => fini));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(35, "div");
                form.AddAttribute(36, "class", "mb-3 col-6");
                form.AddMarkupContent(37, "<label for=\"convo_ffin\" class=\"form-label\">Fecha fin</label>");
                form.OpenComponent<InputDate<DateTime>>(38);
                form.AddAttribute(39, "class", "form-control");
                form.AddAttribute(40, "id", "convo_ffin");
                form.AddAttribute(41, "Value", ffin);
                form.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, valor => { ffin = valor; }));
                form.AddAttribute(43, "ValueExpression", (Expression<Func<DateTime>>)(() => ffin));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(44, "div");
                form.AddAttribute(45, "class", "mb-3 col-6");
                form.AddMarkupContent(46, "<label for=\"Periodo\" class=\"form-label\">Periodo</label>");
                form.OpenComponent<InputSelect<string>>(47);
                form.AddAttribute(48, "class", "form-select");
                form.AddAttribute(49, "id", "Periodo");
                form.AddAttribute(50, "Value", cvtoria.Periodo);
                form.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { cvtoria.Periodo = valor; }));
                form.AddAttribute(52, "ValueExpression", (Expression<Func<string>>)(() => cvtoria.Periodo));
                // Options are rebuilt on every render, so they appear once OnInitializedAsync
                // fills periodo and the component renders again.
                form.AddAttribute(53, "ChildContent", (RenderFragment)(opciones =>
                {
                    // Leading option whose value attribute carries no value of its own; its text
                    // reads Cargando... while the list is empty, which also covers a failed load,
                    // and Seleccione once items exist.
                    opciones.OpenElement(54, "option");
                    opciones.AddAttribute(55, "value");
                    opciones.AddContent(56, periodo.Count == 0 ? "Cargando..." : "Seleccione");
                    opciones.CloseElement();
                    foreach (string d in periodo)
                    {
                        opciones.OpenElement(57, "option");
                        opciones.AddAttribute(58, "value", d);
                        opciones.AddContent(59, d);
                        opciones.CloseElement();
                    }
                }));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(60, "div");
                form.AddAttribute(61, "class", "mb-3 col-6");
                form.AddMarkupContent(62, "<label for=\"Categoria\" class=\"form-label\">Categoría</label>");
                form.OpenComponent<InputSelect<string>>(63);
                form.AddAttribute(64, "class", "form-select");
                form.AddAttribute(65, "id", "Categoria");
                form.AddAttribute(66, "Value", cvtoria.IdCategoria);
                form.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { cvtoria.IdCategoria = valor; }));
                form.AddAttribute(68, "ValueExpression", (Expression<Func<string>>)(() => cvtoria.IdCategoria));
                form.AddAttribute(69, "ChildContent", (RenderFragment)(opciones =>
                {
                    opciones.OpenElement(70, "option");
                    opciones.AddAttribute(71, "value");
                    opciones.AddContent(72, categoria.Count == 0 ? "Cargando..." : "Seleccione");
                    opciones.CloseElement();
                    // Option value is the id and the label is the name, so selecting one stores
                    // the id string in IdCategoria.
                    foreach (KeyValuePair<string, string> d in categoria)
                    {
                        opciones.OpenElement(73, "option");
                        opciones.AddAttribute(74, "value", d.Key);
                        opciones.AddContent(75, d.Value);
                        opciones.CloseElement();
                    }
                }));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(76, "div");
                form.AddAttribute(77, "class", "mb-3 col-6");
                form.AddMarkupContent(78, "<label for=\"Departamento\" class=\"form-label\">Departamento</label>");
                form.OpenComponent<InputSelect<string>>(79);
                form.AddAttribute(80, "class", "form-select");
                form.AddAttribute(81, "id", "Departamento");
                form.AddAttribute(82, "Value", cvtoria.IdDepart);
                form.AddAttribute(83, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => { cvtoria.IdDepart = valor; }));
                form.AddAttribute(84, "ValueExpression", (Expression<Func<string>>)(() => cvtoria.IdDepart));
                form.AddAttribute(85, "ChildContent", (RenderFragment)(opciones =>
                {
                    opciones.OpenElement(86, "option");
                    opciones.AddAttribute(87, "value");
                    opciones.AddContent(88, departamento.Count == 0 ? "Cargando..." : "Seleccione");
                    opciones.CloseElement();
                    // Same id and label pairing as categories; the chosen id is stored in
                    // IdDepart.
                    foreach (KeyValuePair<string, string> d in departamento)
                    {
                        opciones.OpenElement(89, "option");
                        opciones.AddAttribute(90, "value", d.Key);
                        opciones.AddContent(91, d.Value);
                        opciones.CloseElement();
                    }
                }));
                form.CloseComponent();
                form.CloseElement();

                form.OpenElement(92, "div");
                form.AddAttribute(93, "class", "mb-3 col-6");
                form.AddMarkupContent(94, "<label for=\"flexSwitchCheckDefault\" class=\"form-label\">Estado de la convocatoria</label>");
                form.OpenElement(95, "div");
                form.AddAttribute(96, "class", "form-check form-switch");
                form.OpenComponent<InputCheckbox>(97);
                form.AddAttribute(98, "class", "form-check-input");
                form.AddAttribute(99, "id", "flexSwitchCheckDefault");
                // The switch binds to Enabled, which the submit body turns into the string 1 or 0.
                form.AddAttribute(100, "Value", cvtoria.Enabled);
                form.AddAttribute(101, "ValueChanged", EventCallback.Factory.Create<bool>(this, valor => { cvtoria.Enabled = valor; }));
                form.AddAttribute(102, "ValueExpression", (Expression<Func<bool>>)(() => cvtoria.Enabled));
                form.CloseComponent();
                form.AddMarkupContent(103, "<label class=\"form-check-label\" for=\"flexSwitchCheckDefault\">Habilitado</label>");
                form.CloseElement();
                form.CloseElement();

                form.CloseElement();

                // Id_convo decides the mode: an existing record gets Guardar cambios plus a delete
                // button, a new one gets only the submit button and sets nuevo.
                if (cvtoria.Id_convo != null)
                {
                    form.AddMarkupContent(104, "<button class=\"btn btn-success mt-4\" type=\"submit\">Guardar cambios</button>");
                    form.OpenElement(105, "button");
                    form.AddAttribute(106, "class", "btn btn-danger mt-4 ms-2");
                    // type=button keeps this click from submitting the form, so only
                    // HandleEliminar runs.
                    form.AddAttribute(107, "type", "button");
                    form.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleEliminar));
                    form.AddContent(109, "Eliminar");
                    form.CloseElement();
                }
                else
                {
                    form.AddMarkupContent(110, "<button class=\"btn btn-success mt-4\" type=\"submit\">Guardar cambios</button>");
                    // Set during rendering, so it is already true by the time the user can press
                    // submit.
                    nuevo = true;
                }
            }));
            builder.CloseComponent();
        }


    }
}
