/*
 * Code-behind for a Blazor form that creates, edits or deletes a Plaza through the convo API. On
 * initialization it loads three lookup lists (dedication, category, contract) into id-to-label
 * dictionaries and puts the plaza's existing description into a rich text editor. Submitting
 * copies the editor HTML back into Plz, builds a JSON body by hand, and sends a POST when nuevo is
 * true or a PUT to the plaza's id otherwise. Deleting asks for confirmation first. After any
 * successful call a timed success alert is shown and then CerrarModal is invoked, while failures
 * are reported through SweetAlert error dialogs.
 */
using CurrieTechnologies.Razor.SweetAlert2;
using convoview.Auxiliar;
using convoview.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using System.Data;

namespace convoview.Pages
{
    public partial class FormPlaza
    {
        [Inject] private SweetAlertService swal { get; set; }
        [Inject] private IApiConvo api { get; set; }
        /// <summary>
        /// Lookup maps from the id in column 0 of each API table to a display label. Dictionary.Add
        /// throws if the API returns the same id twice.
        /// </summary>
        private Dictionary<string, string> categoria = new Dictionary<string, string>();
        private Dictionary<string, string> contrato = new Dictionary<string, string>();
        private Dictionary<string, string> dedicacion = new Dictionary<string, string>();
        /// <summary>
        /// The plaza being edited or created. OnInitializedAsync reads Desc_plaza directly, so Plz
        /// must be set before the component initializes.
        /// </summary>
        [Parameter] public Plaza Plz { get; set; }
        /// <summary>
        /// Invoked only after a successful create, update or delete, once the success alert has
        /// finished.
        /// </summary>
        [Parameter] public EventCallback CerrarModal { get; set; }
        bool nuevo;

        /// <summary>
        /// Editor component reference used to load the description as HTML in OnInitializedAsync
        /// and to read it back in HandleValidSubmit.
        /// </summary>
        private Blazored.TextEditor.BlazoredTextEditor QuillHtml { get; set; }

        protected override async Task OnInitializedAsync()
        {
            DataSet dsdedicacion = new DataSet();
            DataSet dscat = new DataSet();
            DataSet dscontrato = new DataSet();
            // The three requests are awaited one after another, not concurrently.
            var responsededi = await api.Get<Token, Respuesta>("https://convo.example/apiconvo/api/gestion/dedicacion");
            var responsecat = await api.Get<Token, Respuesta>("https://convo.example/apiconvo/api/gestion/categoriasplazas");
            var responsecont = await api.Get<Token, Respuesta>("https://convo.example/apiconvo/api/gestion/contrato");

            // If any request reports an error, one generic alert is shown and none of the three
            // dictionaries is filled.
            if (responsededi.Error || responsecat.Error || responsecont.Error)
            {
                await swal.FireAsync("Error", "Error cargando datos", SweetAlertIcon.Error);
            }
            else
            {

                // Each response is handled separately here, so a missing payload in one shows that
                // API's message while the other lists still load.
                if (responsededi.Response?.data != null)
                {
                    // The payload is JSON that converts to a DataSet. Only the first table is
                    // read, with column 0 as the key and column 1 as the label.
                    dsdedicacion = JsonConvert.DeserializeObject<DataSet>(responsededi.Response?.data.ToString());

                    for (int i = 0; i < dsdedicacion.Tables[0].Rows.Count; i++)
                    {
                        dedicacion.Add(dsdedicacion.Tables[0].Rows[i][0].ToString(), dsdedicacion.Tables[0].Rows[i][1].ToString());
                    }
                }
                else
                {
                    var message = await responsededi.ObtenerMensajeError();
                    await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                }

                if (responsecat.Response?.data != null)
                {
                    dscat = JsonConvert.DeserializeObject<DataSet>(responsecat.Response?.data.ToString());

                    //logica para las categorias
                    for (int i = 0; i < dscat.Tables[0].Rows.Count; i++)
                    {
                        // Category labels join columns 1 and 2. For example, a row ("3", "A1",
                        // "Titular") becomes key "3" with label "A1 - Titular".
                        categoria.Add(dscat.Tables[0].Rows[i][0].ToString(), dscat.Tables[0].Rows[i][1].ToString()+" - "+ dscat.Tables[0].Rows[i][2].ToString());
                    }
                }
                else
                {
                    var message = await responsecat.ObtenerMensajeError();
                    await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                }

                if (responsecont.Response?.data != null)
                {
                    dscontrato = JsonConvert.DeserializeObject<DataSet>(responsecont.Response?.data.ToString());

                    for (int i = 0; i < dscontrato.Tables[0].Rows.Count; i++)
                    {
                        contrato.Add(dscontrato.Tables[0].Rows[i][0].ToString(), dscontrato.Tables[0].Rows[i][1].ToString());
                    }
                }
                else
                {
                    var message = await responsecont.ObtenerMensajeError();
                    await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                }
            }

            // Runs whether or not the lookups loaded, so an existing description still appears in
            // the editor.
            if (Plz.Desc_plaza != null)
            {
                await QuillHtml.LoadHTMLContent(Plz.Desc_plaza);
                // Forces a re-render so the form reflects the loaded editor content.
                StateHasChanged();
            }
        }

        private async Task HandleValidSubmit()
        {
            // Display time in milliseconds for the success alert, which closes by itself.
            int LongMostrarAlerta = 2000;
            // The editor content is not bound to the model, so it is copied into Desc_plaza before
            // the body is built.
            this.Plz.Desc_plaza = await QuillHtml.GetHTML();
            // Double quotes in the editor HTML are sent as single quotes. In the JSON body below,
            // the name, description and salary go through JsonConvert.ToString, which adds their
            // quotes and escapes the text; the ids are placed between literal quotes.
            Plz.Desc_plaza = Plz.Desc_plaza.Replace("\"", "'");
            this.StateHasChanged();



            // Both branches build the same body. Only the HTTP verb and URL differ: POST to the
            // collection, or PUT to /plaza/{Id_plaza}.
            if (nuevo)
            {
                //lOGICA PARA CREAR UNA NUEVA PLAZA 
                var data = @"{
    ""nomb_plaza"": " + JsonConvert.ToString(Plz.Nomb_plaza) + @",
    ""desc_plaza"": " + JsonConvert.ToString(Plz.Desc_plaza) + @",
    ""sala_plaza"":" + JsonConvert.ToString(Plz.Sala_plaza) + @",
    ""idcatplaza"": """ + Plz.IdCatPlaza + @""",
    ""idcontrato"": """ + Plz.IdContrato + @""",
    ""iddedic"": """ + Plz.IdDedi + @""",
    ""idconvo"": """ + Plz.IdConvo + @""",
    ""enable"": """ + (Plz.Enabled == true ? "1" : "0") + @""" 
}";

                // In the body above, the ids are placed between literal quotes, so they are sent
                // as JSON strings. enable is "1" only when Enabled is true, and both false and
                // null give "0".
                HttpResponseWrapper<object> response = await api.Post<Token>("https://convo.example/apiconvo/api/plaza", data);

                // Error is checked first. If there is no error but the status is not a success
                // code, neither branch runs, so no alert appears and the modal stays open.
                if (response.Error)
                {
                    var message = await response.ObtenerMensajeError();
                    await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                }
                else if (response.HttpResponseMessage.IsSuccessStatusCode)
                {

                    // No confirm button and a timer, so the alert dismisses itself after
                    // LongMostrarAlerta milliseconds.
                    SweetAlertOptions sweetoptions = new SweetAlertOptions
                    {

                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Plaza creada",
                        Text = "La plaza se ha creado correctamente",
                        ShowConfirmButton = false,
                        Timer = LongMostrarAlerta
                    };

                    await swal.FireAsync(sweetoptions);
                    // Awaited after the alert, so the parent is notified only once the alert has
                    // closed.
                    await CerrarModal.InvokeAsync();
                }
                //FIN DE LOGICA NUEVA PLAZA 
            }
            else
            {
                //lOGICA PARA EDITAR PLAZA 
                var data = @"{
    ""nomb_plaza"": " + JsonConvert.ToString(Plz.Nomb_plaza) + @",
    ""desc_plaza"": " + JsonConvert.ToString(Plz.Desc_plaza) + @",
    ""sala_plaza"":" + JsonConvert.ToString(Plz.Sala_plaza) + @",
    ""idcatplaza"": """ + Plz.IdCatPlaza + @""",
    ""idcontrato"": """ + Plz.IdContrato + @""",
    ""iddedic"": """ + Plz.IdDedi + @""",
    ""idconvo"": """ + Plz.IdConvo + @""",
    ""enable"": """ + (Plz.Enabled == true ? "1" : "0") + @""" 
}";

                // Same body as the create branch, sent to the URL of the existing plaza.
                HttpResponseWrapper<object> response =await api.Put<Token>("https://convo.example/apiconvo/api/plaza/" + Plz.Id_plaza, data);
                // Same outcome handling as the create branch. A non-success status without Error
                // shows nothing.
                if (response.Error)
                {
                    var message = await response.ObtenerMensajeError();
                    await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                }
                else if (response.HttpResponseMessage.IsSuccessStatusCode)
                {

                    SweetAlertOptions sweetoptions = new SweetAlertOptions
                    {
                        
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Plaza actualizada",
                        Text = "La plaza se ha actualizado correctamente",
                        ShowConfirmButton = false,
                        Timer = LongMostrarAlerta
                    };

                    // The modal is closed only after this alert has finished.
                    await swal.FireAsync(sweetoptions);
                    //emitir evento para cerrar modal y actualizar datos

                    await CerrarModal.InvokeAsync();
                }
                //FIN DE LOGICA EDITAR PLAZA
               
            }
        }

        //FUNCION CON EVENTO ON CLICK
        private async Task HandleEliminar()
        {

            // Milliseconds the deletion success alert stays visible.
            int LongMostrarAlerta = 2000;
      
            // Confirmation dialog with Accept and Cancel buttons. Nothing is sent to the API until
            // the user accepts.
            var options = new SweetAlertOptions
            {
                Position = SweetAlertPosition.Center,
                Icon = SweetAlertIcon.Question,
                Title = "Confirmar borrado",
                Text = "¿Está seguro de borrar la plaza?",
                ConfirmButtonText = "Aceptar",
                CancelButtonText = "Cancelar",
                ShowCancelButton = true,
                ShowConfirmButton = true
            };

            var result = await swal.FireAsync(options);

            // Cancelling or dismissing the dialog leaves IsConfirmed false, and the method then
            // ends without a request.
            if (result.IsConfirmed == true)
            {

                    // DELETE with the plaza id appended to the URL and no body.
                    HttpResponseWrapper<Token> response = await api.Delete<Token>("https://convo.example/apiconvo/api/plaza/"+Plz.Id_plaza);

                    if (response.Error)
                    {
                        var message = await response.ObtenerMensajeError();
                        await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                    }
                    else if (response.HttpResponseMessage.IsSuccessStatusCode)
                    {

                    SweetAlertOptions sweetoptions = new SweetAlertOptions
                    {
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Plaza borrada",
                        Text = "La plaza se ha eliminado correctamente",
                        ShowConfirmButton = false,
                        Timer = LongMostrarAlerta
                    };
                    // The success alert closes itself after LongMostrarAlerta milliseconds before
                    // the callback runs.
                    await swal.FireAsync(sweetoptions);
                        // Lets the parent close the modal and refresh its data after the deletion.
                        await CerrarModal.InvokeAsync();

                    }

            }


        }



    }
}
