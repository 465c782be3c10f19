/*
 * Runs the email step of sign-in. A captcha success callback enables submission and a timeout
 * disables it again. A valid form submit sends the entered email to the API, and the reply decides
 * between a registration warning and a plain code-sent notice. Either way the returned otp value
 * and a register flag are stored in the injected CamposVal service, and codigoenviado records
 * whether that step succeeded.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using GoogleCaptchaComponent;
using GoogleCaptchaComponent.Components;
using GoogleCaptchaComponent.Events;
using CurrieTechnologies.Razor.SweetAlert2;
using System.Security.Cryptography;
using System.Net.Http;
using System.Net.Http.Json;
using convoview.Services;
using convoview.Auxiliar;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace convoview.Pages
{
    partial class Login
    {
        [Inject]
        private CamposVal campoval { get; set; }

        [Inject]
        private Campos campo { get; set; }
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        private SweetAlertService swal { get; set; }
        [Inject]
        private IApiConvo api { get; set; }
        /// <summary>
        /// Set from SubmitCode's result: true once the API replied without error, false when it
        /// reported one.
        /// </summary>
        private bool codigoenviado { get; set; }
        [Parameter]
        public string titulo { get; set; } = "Iniciar sesión";
        [Inject]
        private ILogger<Login> Logger { get; set; }
        /// <summary>
        /// Starts true, so submission stays blocked until a captcha success arrives.
        /// </summary>
        private bool Disabled = true; 

        async Task HandleValidSubmit()
        {
            codigoenviado = await SubmitCode();
        }

        async Task<bool> SubmitCode()
        {
            int tiempcierre = 3000;
            await swal.ShowLoadingAsync();
            // The loading spinner is hidden before the error check, so it closes on both success
            // and failure.
            var ret = await api.Login(campo.Email);
            await swal.HideLoadingAsync();
            if (ret.Error)
            {
                // On API error nothing is written to CamposVal, and false keeps codigoenviado
                // unset.
                var error = await ret.ObtenerMensajeError();
                await swal.FireAsync("Error", error, SweetAlertIcon.Error);
                return false;
            }
            else
            {
                // The raw Response is serialized back to text and parsed as Respuesta to reach
                // data.register and data.otp.
                Respuesta res = JsonConvert.DeserializeObject<Respuesta>(ret.Response.ToString());
                // A register value of "1" means the email was not found; any other value is
                // treated as an existing account.
                if (res.data.register.ToString() == "1")
                {
                    SweetAlertOptions VregisterOptions = new SweetAlertOptions();
                    VregisterOptions.Position = SweetAlertPosition.Center;
                    VregisterOptions.Icon = SweetAlertIcon.Warning;
                    VregisterOptions.Title = "Debe registrarse";
                    VregisterOptions.Text = "El correo " + campo.Email + " no lo hemos encontrado en nuestra base de datos. Sin embargo le hemos enviado un codigo de validación para proceder con el registro.";
                    VregisterOptions.ConfirmButtonText = "Validar";
                    VregisterOptions.CancelButtonText = "Cancelar";
                    VregisterOptions.ShowConfirmButton = true;
                    // The dialog's result is ignored, so pressing Cancel still stores the code and
                    // returns true.
                    await swal.FireAsync(VregisterOptions);
                    campoval.CodigoHash = res.data.otp.ToString();
                    campoval.Registrar = true;
                    return true;
                }
                else
                {
                    campoval.CodigoHash = res.data.otp.ToString();
                    SweetAlertOptions ConfirmCode = new SweetAlertOptions();
                    ConfirmCode.Position = SweetAlertPosition.Center;
                    ConfirmCode.Icon = SweetAlertIcon.Success;
                    ConfirmCode.Title = "Validación";
                    ConfirmCode.Text = "Hemos enviado un código de validación a " + campo.Email;
                    ConfirmCode.ShowConfirmButton = false;
                    // With no confirm button, this 3000 ms timer is what closes the notice after
                    // three seconds.
                    ConfirmCode.Timer = tiempcierre;
                    await swal.FireAsync(ConfirmCode);
                    campoval.Registrar = false;

                    return true;
                }


            }          
        }

        private void TimeOutCallBack(CaptchaTimeOutEventArgs e)
        {            
            // A timeout re-blocks submission even after an earlier success.
            Disabled = true;
            Console.WriteLine("Captcha Time Out with message " + e.ErrorMessage);
            errorMessage = "Captcha Timeout: " + e.ErrorMessage;
            // StateHasChanged makes the component re-render with the updated Disabled and
            // errorMessage values.
            StateHasChanged();
        }

        private void SuccessCallBack(CaptchaSuccessEventArgs e)
        {
            Disabled = false;
            // Keeps the captcha token along with re-enabling submission.
            captchaResponse = e.CaptchaResponse;
            StateHasChanged();
        }

        private string errorMessage;
        private string captchaResponse;
    }
}
