/*
 * Navigation-bar fragment (no route, so used inside other components) that uses AuthorizeView to
 * show a greeting with the injected email and a logout link to signed-in users, or register and
 * login links to everyone else.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace convoview.Pages
{
    public class EnlacesAuth: ComponentBase
    {
        [Inject]
        private convoview.Auxiliar.Campos campo { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            // Rendered only for an authenticated user; the authentication state passed in is not
            // used, as the email comes from the injected campo.
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => contenido =>
            {
                contenido.OpenElement(2, "span");
                contenido.AddAttribute(3, "class", "text-dark");
                contenido.AddContent(4, "Hola, ");
                contenido.OpenElement(5, "b");
                contenido.AddContent(6, campo.Email);
                contenido.CloseElement();
                contenido.CloseElement();
                contenido.AddMarkupContent(7, "\n");
                contenido.AddMarkupContent(8, "<a href=\"logout\" class=\"custom btn btn-warning px-lg-3 rounded-pill\" role=\"button\">Cerrar sesión</a>");
            }));
            // Rendered when the user is not authenticated, offering the pre-registration and login
            // pages.
            builder.AddAttribute(9, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => contenido =>
            {
                contenido.AddMarkupContent(10, "<a class=\"custom btn btn-warning px-lg-3 rounded-pill\" href=\"preregister\">Regístrate</a>\n");
                contenido.AddMarkupContent(11, "<a href=\"login\" class=\"custom btn btn-warning px-lg-3 rounded-pill\">Iniciar sesión</a>");
            }));
            builder.CloseComponent();
        }
    }
}
