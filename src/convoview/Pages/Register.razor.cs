using convoview.Auxiliar;
using convoview.Services;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;

namespace convoview.Pages
{
    /// <summary>
    /// Last step of the registration: Validate sends a new applicant here once the e-mailed code
    /// is accepted; the account is created with the e-mail given at the start.
    /// </summary>
    public partial class Register
    {
        [Inject] private Participante part { get; set; }
        [Inject] private Campos campo { get; set; }
        [Inject] private SweetAlertService swal { get; set; }
        [Inject] private IApiConvo api { get; set; }
        [Inject] private NavigationManager navigationManager { get; set; }

        private async Task HandleValidSubmit()
        {
            var ret = await api.Register(part.Dni_part, part.Nomb_part, part.Apel_part, campo.Email, part.Tele_part);
            if (ret.Error)
            {
                var error = await ret.ObtenerMensajeError();
                await swal.FireAsync("Error", error, SweetAlertIcon.Error);
                return;
            }
            part.Email_part = campo.Email;
            await swal.FireAsync("Registro completado", "Ya puede iniciar sesión con el correo " + campo.Email, SweetAlertIcon.Success);
            navigationManager.NavigateTo("login", false, false);
        }
    }
}
