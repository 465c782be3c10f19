/*
 * Serves the /preregister route by rendering only the Login component, with its titulo parameter
 * set to a registration heading, so this page reuses the login form for starting a registration.
 */
using convoview.Auxiliar;
using convoview.Services;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json;


namespace convoview.Pages
{
    [Route("/preregister")]
    public class Preregister : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Login>(0);
            builder.AddAttribute(1, "titulo", "Iniciar registro");
            builder.CloseComponent();
        }
    }
}
