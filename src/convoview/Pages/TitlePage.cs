/*
 * Renders a page heading from the Titulo parameter and, when Ira is set, a pill button labelled
 * "Atrás" that navigates to the Ira address when clicked. The render tree is built by hand, so
 * each sequence number stays fixed whether or not the optional button block is emitted.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
namespace convoview.Pages
{
    public class TitlePage: ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page-title");
            builder.OpenElement(2, "h1");
            builder.AddContent(3, Titulo);
            builder.CloseElement();
            // The button block is skipped only when Ira is null. An empty string still renders the
            // button, and clicking it then navigates to "".
            if (Ira != null)
            {
                builder.OpenElement(4, "div");
                builder.OpenElement(5, "button");
                builder.AddAttribute(6, "class", "btn btn-light rounded-pill px-3");
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
                builder.AddMarkupContent(8, "Atrás");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        [Parameter]
        public string Titulo{get;set;}
        [Parameter]
        public string Ira{get;set;}
        public async Task GoBack()
        {
           // Both flags are false, so the router handles the navigation without a full page reload
           // and adds a new history entry instead of replacing the current one.
           navigationManager.NavigateTo(Ira, false, false);
        }
        [Inject]
        private NavigationManager navigationManager { get; set; }
    }
}
