/*
 * Demo page at /counter that keeps a click count in a field and redraws it whenever the button's
 * callback runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace convoview.Pages
{
    [Route("/counter")]
    public class Counter : ComponentBase
    {
        private int currentCount = 0;

        private void IncrementCount()
        {
            currentCount++;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle receives its text as a ChildContent fragment, which sets the browser tab
            // title.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titulo => titulo.AddContent(2, "Counter")));
            builder.CloseComponent();

            builder.AddMarkupContent(3, "<h1>Counter</h1>\n");

            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "role", "status");
            builder.AddContent(6, "Current count: ");
            builder.AddContent(7, currentCount);
            builder.CloseElement();

            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "btn btn-primary");
            // Creating the callback with this as receiver makes the component re-render after
            // IncrementCount, so the new count shows.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, IncrementCount));
            builder.AddContent(11, "Click me");
            builder.CloseElement();
        }
    }
}
