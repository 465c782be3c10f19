/*
 * Loads Postulaciones records from the convocatoria API when the page initializes and sets two
 * flags, HayDatos and SinRegistros, which are always opposite once loading finishes. VerDetalles
 * then sets the dialog's size, centering and animation, opens it, and stores the chosen record in
 * p.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using convoview.Shared;
using Blazored.TextEditor;
using Microsoft.AspNetCore.Components.Web;
using BlazorDialog;
using CurrieTechnologies.Razor.SweetAlert2;

namespace convoview.Pages
{
    using convoview.Auth;
    using convoview.Auxiliar;
    using convoview.Services;
    using Toolbelt.Blazor.FileDropZone;

    [Authorize]
    public partial class MyApplications
    {
        [Inject] Postulaciones p { get; set; }
        [Inject] Campos campo { get; set; }
        [Inject] private SweetAlertService swal { get; set; }
        [Inject] NavigationManager navigationManager { get; set; }
        [Inject] ILoginService loginService { get; set; }
        [Inject] IApiConvo api { get; set; }
        [Inject] ILogger<MyApplications> Logger { get; set; }

        private bool isShowing;
        private bool isCentered;
        private DialogSize size;
        private DialogAnimation animation;

        private bool HayDatos = false;
        private bool SinRegistros = false;
        private Postulaciones[] post;

        private int i = 0;

        protected override async Task OnInitializedAsync()
        {
            // A failed call and a response without data end in the same state: HayDatos false and
            // SinRegistros true.
            var res = await api.Get<Token, Respuesta>("https://portal.example/apiconvo/api/convocatoria/postulaciones");
            if(res.Error == true){
                HayDatos = false;
                SinRegistros = true;
            } else {
                if ((res.Response?.data != null))
                {
                    // The data node is turned back into text with ToString and parsed again by
                    // Newtonsoft into the array, so post stays null unless this branch runs.
                    post = JsonConvert.DeserializeObject<Postulaciones[]>(res.Response?.data?.ToString());
                    HayDatos = true;
                    SinRegistros = false;
                }else{
                    HayDatos = false;
                    SinRegistros = true;
                }
            }
        }

        public async void VerDetalles(Postulaciones pst){
			size = DialogSize.Large;
			isCentered = true;
			animation = DialogAnimation.FlipInX;
            isShowing = true;
            // Assigning p replaces the injected Postulaciones instance, so p holds the selected
            // record until another one is chosen.
            p = pst;
        }
    }
}
