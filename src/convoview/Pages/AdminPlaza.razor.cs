/*
 * Lists the plazas of a selected convocatoria for an administrator and opens one shared dialog to
 * create or view a plaza. On load it fetches all convocatorias; choosing one stores its id in
 * IdConvo and fetches that convocatoria's plazas into plz. HandleNuevo and VerDetalles both fill
 * the dialog state (tituloModal, size, animation, isShowing) and point Pz at a blank or existing
 * plaza. CerrarModal hides the dialog and reloads the plazas using the stored IdConvo.
 */
using convoview.Auxiliar;
using convoview.Auth;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using convoview.Services;
using BlazorDialog;
using Newtonsoft.Json;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Authorization;
using System.Runtime.ExceptionServices;
using System.Reflection.Metadata;

namespace convoview.Pages
{
    [Authorize(Roles = "Administrador")]
    [Route("/adminplaza")]
    public partial class AdminPlaza
    {
        [Inject] private NavigationManager navigationManager { get; set; }
        [Inject] private ILoginService loginService { get; set; }
        [Inject] private IApiConvo api { get; set; }
        [Inject] private SweetAlertService swal { get; set; }

        /// <summary>
        /// Starts empty and is set only by HandleChangeConvo; HandleNuevo and CerrarModal both read
        /// it.
        /// </summary>
        public string IdConvo { get; set; } = "";
        private string tituloModal = "";

        /// <summary>
        /// The plaza currently bound to the dialog, whether new or opened for details.
        /// </summary>
        public Plaza Pz { get; set; }
        int j;
        Plaza[] plz;
        Convocatoria[] convo;
        /// <summary>
        /// True only when the last GetPlaza returned non-null data; false on an error or an empty
        /// payload.
        /// </summary>
        bool haydatos;

        //Variables de modal
        bool isShowing = false;
        bool isCentered = false;
        DialogSize size;
        DialogAnimation animation;

        protected override async Task OnInitializedAsync()
        {
            await GetConvocatorias();
        }

        public async Task HandleNuevo()
        {
            tituloModal = "Nueva plaza";
            size = DialogSize.Large;
            isCentered = true;
            animation = DialogAnimation.FadeInScale;
            isShowing = true;
            // Text fields start as empty strings, and the new plaza is tied to the convocatoria
            // selected at that moment.
            Pz = new Plaza();
            Pz.Nomb_plaza = "";
            Pz.Desc_plaza = "";
            Pz.Sala_plaza = "";
            Pz.IdConvo = IdConvo;
        }
        public async Task HandleChangeConvo(ChangeEventArgs e)
        {
            // The id is stored before loading so later dialog closes reload the same list.
            IdConvo=e.Value.ToString();
           await GetPlaza(e.Value.ToString());
        }
        public async void VerDetalles(Plaza p)
        {
            tituloModal = "Detalles de la plaza";
            size = DialogSize.Large;
            isCentered = true;
            animation = DialogAnimation.FadeInScale;
            isShowing = true;
            Pz = p;
        }
        public async Task GetConvocatorias()
        {
            var responseHTTP = await api.Get<Token, Respuesta>("https://convo-api.example/apiconvo/api/convocatoria/all");
            if (responseHTTP.Error)
            {
                var message = await responseHTTP.ObtenerMensajeError();

                await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                return;
            }
            else
            {

                if (responseHTTP.Response?.data != null)
                {
                    // The payload is turned back into a JSON string and parsed; when data is null,
                    // convo keeps its previous value.
                    convo = JsonConvert.DeserializeObject<Convocatoria[]>(responseHTTP.Response?.data.ToString());
                }

            }
        }
        public async Task GetPlaza(string id)
        {
            var responseHTTP = await api.Get<Token, Respuesta>("https://convo-api.example/apiconvo/api/gestion/plazas/" + id);
            if (responseHTTP.Error)
            {
                // On error plz is not cleared; only haydatos signals that no data is available.
                haydatos = false;
                var message = await responseHTTP.ObtenerMensajeError();
                await swal.FireAsync("Error", message, SweetAlertIcon.Error);
                return;
            }
            else
            {

                if (responseHTTP.Response?.data != null)
                {
                    plz = JsonConvert.DeserializeObject<Plaza[]>(responseHTTP.Response?.data.ToString());

                    haydatos = true;

                }
                else
                {
                    haydatos = false;
                }

            }
        }
        public async Task CerrarModal()
        {
            isShowing = false;
            // Reloading after closing brings the list back in line with any changes made in the
            // dialog.
            await GetPlaza(IdConvo);
        }   
    }
}
