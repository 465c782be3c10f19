/*
 * Renders a page, open to two roles, where a signed-in user picks a call from a dropdown and then
 * sees, for each category, an accordion of positions with the applicants each one received. On
 * initialization it reads the email from the UserData claim, fetches that user's calls and stores
 * them in convo. The select's change handler fetches the applicant tree for the chosen call into
 * post. BuildRenderTree reads only convo and post, so each fetch shows up through the re-render
 * that ComponentBase runs after lifecycle methods and event handlers. The fields i and j are
 * scratch counters reused during each render.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace convoview.Pages
{
    /// <summary>
    /// Only users in one of the listed roles reach this component; the Route attribute makes it a
    /// routable page even though it derives from LayoutComponentBase.
    /// </summary>
    [Authorize(Roles = "Gestor, Administrador")]
    [Route("/application")]
    public class Application : LayoutComponentBase
    {
        private bool HayDatos;
        /// <summary>
        /// Calls available to the user, filled once in OnInitializedAsync; while it is null or
        /// empty, the page shows only the title.
        /// </summary>
        private Convocatoria[] convo;
        /// <summary>
        /// Cleared on each selection of a call and replaced as a whole when its data arrives. It
        /// stays null until the first call has been chosen.
        /// </summary>
        private CatPostulado[] post;
        private PlazaPostulado[] plaza;
        /// <summary>
        /// Applicant row number, reset to 0 for each position and incremented before each row is
        /// written, so rows read 1, 2, 3 and so on.
        /// </summary>
        private int i;
        /// <summary>
        /// Index of the current position inside p.PlazaPostulado, advanced in step with the foreach
        /// so that cp and PlazaPostulado[j] are the same element.
        /// </summary>
        private int j;

        /// <summary>
        /// Supplied by the cascading authentication state and awaited by both data loads to read
        /// the user's claims.
        /// </summary>
        [CascadingParameter]
        public Task<AuthenticationState> AuthenticationStateTask { get; set; }
        [Inject]
        private ILoginService loginService { get; set; }
        [Inject]
        private IApiConvo api { get; set; }
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        private IJSRuntime js { get; set; }
        [Inject]
        private RenovadorToken renovadorToken { get; set; }

        /// <summary>
        /// Sequence numbers are tied to a position in the source, and stay the same on every loop
        /// pass, because the renderer diffs by code location. A new builder call needs its own
        /// number, and every OpenElement or OpenComponent must be matched by a close at the same
        /// nesting level.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The title always renders, whatever data has loaded, with Ira set to the site root.
            builder.OpenComponent<TitlePage>(0);
            builder.AddAttribute(1, "Titulo", "Postulaciones recibidas");
            builder.AddAttribute(2, "Ira", "/");
            builder.CloseComponent();
            // The null-conditional comparison is false when convo is null, so none of the markup
            // below appears until the call list has loaded with at least one entry.
            if (convo?.Length > 0)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "row mb-4");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col col-md-8 col-lg-6 col-xl-4");
                builder.OpenElement(7, "select");
                builder.AddAttribute(8, "class", "form-select");
                builder.AddAttribute(9, "aria-label", "Convocatoria");
                // Changing the selection runs HandleChangeConvo; the callback is bound to this
                // component, so it re-renders afterward.
                builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangeConvo));
                // Placeholder option with an empty value; selecting it again makes the handler
                // return at once, so the current listing stays on screen.
                builder.OpenElement(11, "option");
                builder.AddAttribute(12, "value");
                builder.AddAttribute(13, "selected");
                builder.AddContent(14, "Seleccione la convocatoria");
                builder.CloseElement();
                // The loop's local i hides the field i, so the applicant row counter is not
                // touched here.
                for (int i = 0; i < convo.Length; i++)
                {
                    builder.OpenElement(15, "option");
                    builder.AddAttribute(16, "value", convo[i].Id_convo);
                    builder.AddContent(17, convo[i].Nomb_convo);
                    builder.CloseElement();
                }
                // Closes the select, the column div and the row div, in that order.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Nested inside the convo check, so applicants appear only while the call list
                // itself is non-empty.
                if (post?.Length > 0)
                {
                    foreach (var p in post)
                    {
                        builder.AddMarkupContent(18, "<br>\n");
                        builder.OpenElement(19, "h5");
                        builder.AddAttribute(20, "class", "text-muted mb-3");
                        builder.AddContent(21, p.NombPlazaCat);
                        builder.CloseElement();
                        builder.AddMarkupContent(22, "\n");
                        builder.OpenElement(23, "div");
                        builder.AddAttribute(24, "class", "accordion accordion-flush mb-5");
                        // Example: IdPlazaCat 7 gives the id a7, and every item below names #a7 as
                        // its data-bs-parent, so Bootstrap keeps at most one position open per
                        // category.
                        builder.AddAttribute(25, "id", "a" + p.IdPlazaCat);

                        // A category with no positions still gets its empty accordion div, which
                        // is closed further down.
                        if (p.PlazaPostulado.Length > 0)
                        {
                            // Reset for each category so that j indexes that category's own
                            // PlazaPostulado array.
                            j = 0;
                            foreach (var cp in p.PlazaPostulado)
                            {
                                builder.OpenElement(26, "div");
                                builder.AddAttribute(27, "class", "accordion-item");
                                builder.OpenElement(28, "h2");
                                builder.AddAttribute(29, "class", "accordion-header gap-2");
                                builder.OpenElement(30, "button");
                                builder.AddAttribute(31, "class", "accordion-button collapsed");
                                builder.AddAttribute(32, "type", "button");
                                builder.AddAttribute(33, "data-bs-toggle", "collapse");
                                // The toggle targets the collapse div whose id is cp.IdPlaza, set
                                // further down; the two values must match for the button to open
                                // its table.
                                builder.AddAttribute(34, "data-bs-target", "#" + cp.IdPlaza);
                                builder.AddAttribute(35, "aria-expanded", "false");
                                builder.AddAttribute(36, "aria-controls", cp.IdPlaza);
                                builder.AddMarkupContent(37, "<span class=\"text-warning me-2 oi oi-media-record\" aria-hidden=\"true\"></span>\n");
                                builder.AddContent(38, cp.NombPlaza);
                                builder.AddMarkupContent(39, " \n");
                                builder.OpenElement(40, "div");
                                builder.AddAttribute(41, "class", "flex-grow-1 text-end");
                                // A null PartPost shows the no-applications badge, while an empty
                                // array shows "Postulados: 0" instead.
                                if (p.PlazaPostulado[j].PartPost != null)
                                {
                                    builder.OpenElement(42, "span");
                                    builder.AddAttribute(43, "class", "badge bg-primary opacity-75 me-2");
                                    builder.AddContent(44, "Postulados: ");
                                    builder.AddContent(45, p.PlazaPostulado[j].PartPost.Length);
                                    builder.CloseElement();
                                }
                                else
                                {
                                    builder.AddMarkupContent(46, "<span class=\"badge bg-primary opacity-75 me-2\">Sin postulaciones</span>");
                                }
                                // Closes the badge container, the button and the header.
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.AddMarkupContent(47, "\n");
                                builder.OpenElement(48, "div");
                                builder.AddAttribute(49, "id", cp.IdPlaza);
                                builder.AddAttribute(50, "class", "accordion-collapse collapse");
                                builder.AddAttribute(51, "data-bs-parent", "#a" + p.IdPlazaCat);
                                builder.OpenElement(52, "div");
                                builder.AddAttribute(53, "class", "accordion-body bg-light pb-4 mb-3");
                                builder.OpenElement(54, "div");
                                builder.AddAttribute(55, "class", "table-responsive");
                                builder.OpenElement(56, "table");
                                builder.AddAttribute(57, "class", "table table-hover");
                                // The header row is fixed text inserted as raw markup, so it is
                                // written into the page without encoding.
                                builder.AddMarkupContent(58,
                                    "<thead><tr><th scope=\"col\">Item</th>\n" +
                                    "<th scope=\"col\">Nombre</th>\n" +
                                    "<th scope=\"col\">Teléfono</th>\n" +
                                    "<th scope=\"col\">Fecha</th>\n" +
                                    "<th scope=\"col\">Hoja de vida</th></tr></thead>\n");
                                builder.OpenElement(59, "tbody");
                                i = 0;
                                // When PartPost is null the tbody is left empty, and only the
                                // header row shows.
                                if (p.PlazaPostulado[j].PartPost != null)
                                {
                                    foreach (var participante in p.PlazaPostulado[j].PartPost)
                                    {
                                        i = i + 1;
                                        builder.OpenElement(60, "tr");
                                        builder.AddAttribute(61, "class", "cursor-pointer text-muted");
                                        builder.OpenElement(62, "th");
                                        builder.AddAttribute(63, "scope", "row");
                                        builder.AddContent(64, i);
                                        builder.CloseElement();
                                        builder.AddMarkupContent(65, "\n");
                                        builder.OpenElement(66, "td");
                                        builder.AddAttribute(67, "class", "small");
                                        builder.AddContent(68, participante.NombreParticipante);
                                        builder.AddMarkupContent(69, "\n");
                                        builder.OpenElement(70, "small");
                                        builder.AddAttribute(71, "class", "d-block");
                                        builder.AddContent(72, participante.EmailParticipante);
                                        builder.CloseElement();
                                        builder.CloseElement();
                                        builder.AddMarkupContent(73, "\n");
                                        builder.OpenElement(74, "td");
                                        builder.AddContent(75, participante.TeleParticipante);
                                        builder.CloseElement();
                                        builder.AddMarkupContent(76, "\n");
                                        builder.OpenElement(77, "td");
                                        builder.OpenElement(78, "small");
                                        builder.AddContent(79, participante.FechaPostula);
                                        builder.CloseElement();
                                        builder.CloseElement();
                                        builder.AddMarkupContent(80, "\n");
                                        builder.OpenElement(81, "td");
                                        builder.OpenElement(82, "a");
                                        // The link uses the stored CV value exactly as received
                                        // and opens it in a new tab.
                                        builder.AddAttribute(83, "href", participante.FileCurriculum);
                                        builder.AddAttribute(84, "target", "_blank");
                                        builder.AddAttribute(85, "class", "btn btn-sm btn-success");
                                        builder.AddContent(86, "Ver");
                                        builder.CloseElement();
                                        builder.CloseElement();
                                        builder.CloseElement();
                                    }
                                }
                                // Closes tbody, table, the responsive wrapper, the accordion body,
                                // the collapse div and the accordion item, matching the six opens
                                // for this position.
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                builder.CloseElement();
                                // Advance j so that the next cp lines up with PlazaPostulado[j]
                                // again.
                                j = j + 1;
                            }
                        }
                        // Closes the accordion div opened for this category, whether or not it
                        // received any positions.
                        builder.CloseElement();
                    }
                }
            }
        }

        /// <summary>
        /// Runs once when the component initializes. The page renders first with convo still null,
        /// and again once this finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            //lee parametro email usuario auth
            string? email = (await AuthenticationStateTask).User.FindFirst(ClaimTypes.UserData)?.Value;

            // The user's email is appended as the final path segment of the request.
            var response = await api.Get<Token, Respuesta>("https://portal.example/apiconvo/api/gestion/convos/" + email.ToString());
            if (response.Error)
            {
                HayDatos = false;
            }
            else
            {
                if (response.Response?.data != null)
                {
                    // data is turned back into JSON text with ToString and deserialized as an
                    // array of calls; on error or missing data, convo stays null.
                    convo = JsonConvert.DeserializeObject<Convocatoria[]>(response.Response?.data?.ToString());
                    HayDatos = true;
                }
                else
                {
                    HayDatos = false;
                }
            }
        }

        /// <summary>
        /// ComponentBase re-renders after the handler's first await and again when it completes, so
        /// the cleared post can show briefly as no listing before the new data arrives.
        /// </summary>
        private async Task HandleChangeConvo(ChangeEventArgs e)
        {
            // An empty value comes only from the placeholder option, and nothing is fetched or
            // cleared for it.
            if (!string.IsNullOrEmpty(e.Value?.ToString()))
            {
                post = null;
                //lee parametro email usuario auth
                string? email = (await AuthenticationStateTask).User.FindFirst(ClaimTypes.UserData)?.Value;

                // The path ends with the chosen call's id and then the email; for example, the
                // value 5 yields postulados/5/ followed by the email.
                var response = await api.Get<Token, Respuesta>("https://portal.example/apiconvo/api/gestion/postulados/" + $"{e.Value}/{email.ToString()}");
                if (response.Error)
                {
                    HayDatos = false;
                }
                else
                {
                    // On error or empty data, post stays cleared, so no other call's applicants
                    // are shown under this one.
                    if (response.Response?.data != null)
                    {
                        // Replaces post as a whole with the deserialized category tree that
                        // BuildRenderTree walks.
                        post = JsonConvert.DeserializeObject<CatPostulado[]>(response.Response?.data?.ToString());
                        HayDatos = true;
                    }
                    else
                    {
                        HayDatos = false;
                    }
                }
            }
        }
    }
}
