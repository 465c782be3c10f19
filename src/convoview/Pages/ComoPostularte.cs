/*
 * Renders a fixed help page that tells applicants, in Spanish, how to register or sign in with
 * email code verification, upload a PDF CV, and find open calls to apply for positions. It has no
 * fields, injected services or event handlers. Its whole output is a title component followed by
 * one constant markup block holding three Bootstrap accordion panels with screenshots.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace convoview.Pages
{
    /// <summary>
    /// The page is reached at /help; the class carries no Authorize attribute, unlike the
    /// applicants page.
    /// </summary>
    [Route("/help")]
    public class ComoPostularte : ComponentBase
    {
        /// <summary>
        /// The output never depends on state, so later renders produce an identical tree and the
        /// diff finds nothing to change.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Only Titulo is passed here; Ira is not set on this page, unlike the applicants page.
            builder.OpenComponent<TitlePage>(0);
            builder.AddAttribute(1, "Titulo", "¿Cómo postularse?");
            builder.CloseComponent();
            // Whitespace markup separating the title component from the accordion block.
            builder.AddMarkupContent(2, "\n");
            // The whole accordion is a single markup frame. Blazor inserts it as raw HTML and
            // never diffs inside it, so the string must be well-formed HTML on its own, and any
            // edit to the text means editing this literal directly. Panels a1, a2 and a3 each set
            // data-bs-parent to #accordionExample, so opening one collapses the others. Each
            // button's data-bs-target and aria-controls must equal its panel's id. The screenshots
            // load from /img at the site root, and a wrapping div caps each one at 800 pixels
            // wide. The PDF-only rule appears here only as text; this page enforces nothing.
            builder.AddMarkupContent(3,
                "<div class=\"accordion accordion-flush mb-5\" id=\"accordionExample\">" +
                "<div class=\"accordion-item\">" +
                "<h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#a1\" aria-controls=\"a1\"><b class=\"me-2\">1. </b>\n" +
                "<span>Registrarse / Iniciar sesión</span></button></h2>\n" +
                "<div id=\"a1\" class=\"accordion-collapse collapse\" data-bs-parent=\"#accordionExample\"><div class=\"accordion-body bg-light pb-4 mb-3\">" +
                "<p>Para postularse en plazas de convocatoria es necesario estar registrado o iniciar sesión con su cuenta para ingresar al sistema.</p>\n" +
                "<p>Para realizar el registro es necesario su cuenta de correos personal y sus datos personales (nombres, apellidos, número de identificación y teléfono móvil).</p>\n" +
                "<p>Complete su registro en 3 simples pasos:</p>\n" +
                "<ol><li class=\"mb-3\"><p>Escriba su correo electrónico personal</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-prereg.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div></li>\n" +
                "<li class=\"mb-3\"><p>Realice la validación de correo, el sistema le enviará un correo electrónico con un código de verificación, consulte su correos no deseados o spam si no logra visualizarlo en su bandeja de entrada. Debe digitar el código en el sistema para proceder a realizar su registro.</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-valing.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div></li>\n" +
                "<li class=\"mb-3\"><p>Complete el formulario de registro de sus datos personales para culminar su proceso de alta en el sistema y así poder subir su hoja de vida y postularse en las plazas deseadas.</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-register.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div></li></ol>\n" +
                "<p>Para iniciar sesión es necesario que escriba su correo electrónico registrado en el sistema, si no lo recuerda le sugerimos realizar el registro de usuario.</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-login.png\" style=\"max-width: 100%;\" class=\"rounded-3 mb-3\"></div>\n" +
                "<p>Realice la validación de correo, el sistema le enviará un correo electrónico con un código de verificación, consulte su correos no deseados o spam si no logra visualizarlo en su bandeja de entrada. Debe digitar el código en el sistema para completar el inicio de sesión.</p></div></div></div>\n" +
                "\n" +
                "<div class=\"accordion-item\">" +
                "<h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#a2\" aria-controls=\"a2\"><b class=\"me-2\">2. </b>\n" +
                "<span>Subir su hoja de vida</span></button></h2>\n" +
                "<div id=\"a2\" class=\"accordion-collapse collapse\" data-bs-parent=\"#accordionExample\"><div class=\"accordion-body bg-light pb-4 mb-3\">" +
                "<p>Subir la hoja de vida en muy sencillo, debe ir a la opción “subir hoja de vida” que se encuentra disponible en el menú.</p>\n" +
                "<p>Seleccione el archivo de su hoja vida, el sistema <em><strong>solo permite archivos en formato PDF</strong></em>. También puede arrastrar y soltar el archivo para proceder a subirlo.</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-upload.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div>\n" +
                "<p>Una vez cargada la hoja de vida puede visualizar en la página.</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-curriculo.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div>\n" +
                "<p>Si desea puede reemplazar la hoja vida cargando el nuevo archivo.</p></div></div></div>\n" +
                "\n" +
                "<div class=\"accordion-item\">" +
                "<h2 class=\"accordion-header\"><button class=\"accordion-button collapsed\" type=\"button\" data-bs-toggle=\"collapse\" data-bs-target=\"#a3\" aria-controls=\"a3\"><b class=\"me-2\">3. </b>\n" +
                "<span>Buscar convocatoria / plazas disponibles y postularse</span></button></h2>\n" +
                "<div id=\"a3\" class=\"accordion-collapse collapse\" data-bs-parent=\"#accordionExample\"><div class=\"accordion-body bg-light pb-4 mb-3\">" +
                "<p>En la página de inicio encuentras las convocatorias abiertas</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-convo.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div>\n" +
                "<p>Cada convocatoria contiene plazas disponibles para postularse, debe desplegar la plaza y encontrará un botón para postular su hoja de vida.</p>\n" +
                "<div style=\"max-width: 800px;\"><img src=\"/img/help-plazas.png\" style=\"max-width: 100%\" class=\"rounded-3 mb-3\"></div></div></div></div></div>");
        }
    }
}
