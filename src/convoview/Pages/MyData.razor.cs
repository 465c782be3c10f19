/*
 * Shows and edits the signed-in participant's own data at /mydata. On initialization it reuses the
 * injected Participante if it already has an identification number; otherwise it fetches the
 * record from the API and replaces it. A flag then switches the page from a loader to an edit
 * form. The form is built by hand in render-tree code, binding each input to a property of part
 * through a value, a setter callback and an expression. A valid submit asks for confirmation and
 * posts only the name, surname and mobile fields.
 */
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
using convoview.Shared;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.IdentityModel.Tokens.Jwt;
using System.Linq.Expressions;
using System.Security.Claims;

namespace convoview.Pages
{
    [Route("/mydata")]
    public class MyData : ComponentBase
    {

        [Inject]
        private Participante part { get; set; }
        [Inject]
        private Campos campo { get; set; } = null!;
        [Inject]
        private SweetAlertService swal { get; set; } = null!;
        [Inject]
        private NavigationManager navigationManager { get; set; } = null!;
        [Inject]
        private ILoginService loginService { get; set; } = null!;
        [Inject]
        private IApiConvo api { get; set; }

        [Inject]
        private ILogger<MyData> Logger {get;set;}

        /// <summary>
        /// Stays false until OnInitializedAsync has a participant to show. While it is false, and
        /// permanently if the fetch reports an error, only the loader renders.
        /// </summary>
        private bool HayDatos;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The title renders in both states, so its sequence numbers stay fixed and the diff
            // between loader and form only touches the branch below.
            builder.OpenComponent<TitlePage>(0);
            builder.AddAttribute(1, "Titulo", "Mis Datos");
            builder.CloseComponent();

            if (HayDatos)
            {
                // The EditContext parameter is ignored because the form body reads part directly.
                // EditForm still cascades the context, so the validator and summary inside it
                // work.
                RenderFragment<EditContext> contenido = context => RenderFormulario;

                builder.OpenComponent<EditForm>(2);
                // Model is the current part, so after OnInitializedAsync swaps in the fetched
                // object, the form binds to that new object.
                builder.AddAttribute(3, "Model", part);
                // Runs only when DataAnnotationsValidator finds no errors on part.
                builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
                builder.AddAttribute(5, "ChildContent", contenido);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Loader>(6);
                builder.CloseComponent();
            }
        }

        private void RenderFormulario(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(1);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-md-6");

            // Identification number and email are rendered disabled and are not sent by
            // HandleValidSubmit, so on this page they are display-only.
            AddCampoTexto(builder, 6, "dni", "Número de identificación", true, part.Dni_part, valor => part.Dni_part = valor, () => part.Dni_part);
            AddCampoTexto(builder, 7, "nombres", "Nombres", false, part.Nomb_part, valor => part.Nomb_part = valor, () => part.Nomb_part);
            AddCampoTexto(builder, 8, "apel", "Apellidos", false, part.Apel_part, valor => part.Apel_part = valor, () => part.Apel_part);
            AddCampoTexto(builder, 9, "email", "Correo Electrónico", true, part.Email_part, valor => part.Email_part = valor, () => part.Email_part);
            AddCampoTexto(builder, 10, "movil", "Teléfono móvil", false, part.Tele_part, valor => part.Tele_part = valor, () => part.Tele_part);

            // The expression lets the checkbox locate part.Is_participante for validation
            // messages. The box is disabled, and OnInitializedAsync always sets the value to true.
            Expression<Func<bool>> expresionAcepta = () => part.Is_participante;

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mb-3 form-check");
            builder.OpenComponent<InputCheckbox>(13);
            builder.AddAttribute(14, "class", "form-check-input");
            builder.AddAttribute(15, "disabled", "true");
            builder.AddAttribute(16, "id", "acepta");
            builder.AddAttribute(17, "Value", part.Is_participante);
            builder.AddAttribute(18, "ValueChanged", EventCallback.Factory.Create<bool>(this, valor => part.Is_participante = valor));
            builder.AddAttribute(19, "ValueExpression", expresionAcepta);
            builder.CloseComponent();
            builder.AddMarkupContent(20, "<label class=\"form-check-label\" for=\"acepta\">Acepta el uso y tratamiento de sus datos personales a la UDEMO de acuerdo a su <a href=\"https://www.udemo.example/politicas/politicadatospersonales.html\" target=\"_blank\">pólitica de tratamaniento de datos personales</a></label>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Because it sits inside EditForm, this submit button triggers validation and then
            // HandleValidSubmit.
            builder.AddMarkupContent(21, "<button class=\"btn btn-success mt-4\" type=\"submit\">Guardar cambios</button>");
        }

        /// <summary>
        /// Emits a labelled InputText bound to one string property: valor is the current value,
        /// asignar writes user edits back, and expresion identifies the field for validation. The
        /// region gives each field its own sequence space, so the inner numbers 0 to 9 can repeat
        /// across calls without confusing the diff. Only secuencia has to differ between calls, as
        /// 6 to 10 do.
        /// </summary>
        private void AddCampoTexto(RenderTreeBuilder builder, int secuencia, string id, string etiqueta, bool deshabilitado, string valor, Action<string> asignar, Expression<Func<string>> expresion)
        {
            builder.OpenRegion(secuencia);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-3");
            builder.AddMarkupContent(2, $"<label for=\"{id}\" class=\"form-label\">{etiqueta}</label>");
            builder.OpenComponent<InputText>(3);
            builder.AddAttribute(4, "class", "form-control");
            if (deshabilitado)
            {
                // The attribute is added only when needed, so enabled fields carry no disabled
                // attribute at all.
                builder.AddAttribute(5, "disabled", "true");
            }
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "Value", valor);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, asignar));
            builder.AddAttribute(9, "ValueExpression", expresion);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // A null identification number means the injected participant has not been loaded yet,
            // so the data is fetched. Otherwise the existing object is shown as it is.
            if(part.Dni_part == null)
            {
             var respuesta = await api.Get<Token, Respuesta>("https://api.udemo.example/apiconvo/api/auth/mydata");
                
                if (respuesta.Error)
                {
                    HayDatos = false;
                }
                else
                {
                    // Deserializing the response data creates a new Participante and replaces the
                    // component's reference. The injected service instance keeps its previous
                    // values.
                    part = JsonConvert.DeserializeObject<Participante>((respuesta.Response.data).ToString());
                    part.Is_participante = true;
                    HayDatos = true;
                }
            }else
            {
                HayDatos=true;
                part.Is_participante = true;
            }


        }

        private async Task HandleValidSubmit()
        {
            // Milliseconds the success alert stays open before it closes by itself.
            int tiempo = 3000;

            SweetAlertOptions option = new SweetAlertOptions
            {
                Position = SweetAlertPosition.Center,
                Icon = SweetAlertIcon.Question,
                Title = "Confirmar cambios",
                Text = "¿Está seguro de guardar los cambios?",
                ConfirmButtonText = "Aceptar",
                CancelButtonText = "Cancelar",
                ShowCancelButton = true,
                ShowConfirmButton = true
            };

            SweetAlertResult result = await swal.FireAsync(option);

            // Cancelling or dismissing the dialog leaves part edited in memory but sends nothing.
            if (result.IsConfirmed == true)
            {
                //Haces la llamada a la api
                var json = JsonConvert.SerializeObject(new
                {
                    nombres = part.Nomb_part ?? string.Empty,
                    apellidos = part.Apel_part ?? string.Empty,
                    celular = part.Tele_part ?? string.Empty
                });
                // Only names, surname and mobile are sent, with nulls turned into empty strings so
                // the JSON always holds strings. If the API reports an error, no alert is shown
                // and the edits remain only on the page.
                var respuesta = await api.Post<Token, Respuesta>("https://api.udemo.example/apiconvo/api/auth/update", json);
                if(!respuesta.Error)
                {

                    option = new SweetAlertOptions
                    {
                        Position = SweetAlertPosition.Center,
                        Icon = SweetAlertIcon.Success,
                        Title = "Datos actualizados",
                        Text = "Los datos se han actualizados correctamente",
                        ShowConfirmButton = false,
                        Timer = tiempo
                    };

                    result = await swal.FireAsync(option);
                }
            }


        }
    }
}
