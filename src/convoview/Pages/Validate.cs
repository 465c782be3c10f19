/*
 * Shows a one-time-code form that completes sign-in. It sends the entered code, together with the
 * email from Campos and the hash from CamposVal, to the API. On success it logs in with the
 * returned token and redirects. Campos and CamposVal are injected, so their email, hash and
 * Registrar flag must be filled by an earlier step before this page is used. Control runs from the
 * EditForm submit to HandleValidSubmit, then Validar, and then navigation chosen by Registrar.
 */
using System.Linq.Expressions;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
namespace convoview.Pages
{
    public class Validate:ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            // The form model is the injected CamposVal instance itself, so validation and typed
            // input act directly on that shared object.
            builder.AddAttribute(1, "Model", campoval);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenElement(4, "div");
                form.AddAttribute(5, "class", "card py-xl-5 px-xl-4  border-0");
                form.AddAttribute(6, "style", "min-width: 320px; max-width: 500px; width: 450px;");
                form.OpenElement(7, "div");
                form.AddAttribute(8, "class", "card-body d-flex flex-column gap-5");
                form.AddMarkupContent(9, "<div><h3 class=\"text-center text-warning fw-bold\">\r\n                    VALIDACIÓN\r\n                </h3></div>\r\n\r\n            ");
                form.OpenElement(10, "div");
                form.OpenElement(11, "div");
                form.AddAttribute(12, "class", "mb-4");
                form.OpenElement(13, "span");
                form.AddMarkupContent(14, "Para completar el inicio de sesión, ingresa el código que enviamos a ");
                form.OpenElement(15, "b");
                // The address comes from the shared Campos. If it was not set earlier, the
                // sentence ends with an empty bold element.
                form.AddContent(16, campo.Email);
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();

                form.OpenComponent<InputText>(18);
                form.AddAttribute(19, "id", "codigotp");
                form.AddAttribute(20, "class", "form-control border");
                form.AddAttribute(21, "Value", campoval.CodigoVal);
                // ValueChanged writes each edit straight into campoval.CodigoVal. ValueExpression
                // lets the EditContext attach validation messages to that field.
                form.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, valor => campoval.CodigoVal = valor));
                form.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => campoval.CodigoVal));
                form.CloseComponent();

                form.OpenElement(25, "div");
                form.OpenComponent<ValidationSummary>(26);
                form.AddAttribute(27, "class", "list-inline small my-1");
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();

                form.AddMarkupContent(29, "<div class=\"text-center mt-4\"><button type=\"submit\" class=\"custom btn btn-warning px-4 rounded-pill\">Continuar</button></div>");
                form.CloseElement();
                form.CloseElement();
            }));
            builder.CloseComponent();
        }
        private async Task HandleValidSubmit()
        {
            // Navigation happens only on a true result. On failure the user stays on the form with
            // the typed code kept, so they can correct it and retry.
            if(await Validar())
            {
                //si es registro redireccionar a registros
                if(campoval.Registrar==true)
                {
                    navigationManager.NavigateTo("register", false, false);
                    // The code is cleared after navigating because campoval is an injected object
                    // that can outlive this page, and a later visit should start with an empty
                    // input.
                    campoval.CodigoVal="";
                }
                else
                {
                    navigationManager.NavigateTo("", false, false);
                    campoval.CodigoVal="";
                }
               
            }
        }
        private async Task<bool> Validar()
        {
            
            // The loading dialog stays open during the API call. It is closed either by the error
            // alert that replaces it or by CloseAsync at the end.
            await swal.ShowLoadingAsync();
            
            var httpResponse = await api.ValLogin(campo.Email,campoval.CodigoVal,campoval.CodigoHash);
            

            if (httpResponse.Error)
            {
                var message = await httpResponse.ObtenerMensajeError();
                
                // The alert always shows this fixed text, whatever error message the server
                // returned.
                await swal.FireAsync("Error", "Código de validación incorrecto", SweetAlertIcon.Error);
                return false;
            }

             var respuesta = JsonConvert.DeserializeObject<Token>( httpResponse.Response.ToString());
             Logger.LogInformation("token recibido");

             // Login runs only for a non-empty token. Validar still returns true when the token is
             // empty, so the caller navigates anyway.
             if(respuesta.token!="")
             {
                await loginService.Login(respuesta); 
                
             }            
           
           
            await swal.CloseAsync();
            return true;
        }
        /// <summary>
        /// These injected objects carry state between pages. CamposVal holds the code, hash and
        /// Registrar flag, and Campos holds the email shown above.
        /// </summary>
        [Inject] private CamposVal campoval { get; set; }
        [Inject] private Campos campo { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private ILoginService loginService { get; set; }
        [Inject] private SweetAlertService swal { get; set; }
        [Inject] private IApiConvo api { get; set; } 
        [Inject] private ILogger<Validate> Logger { get; set; }
    }
}
