/*
 * Code-behind for the Index page; it only injects the shared Campos service.
 */
using Microsoft.AspNetCore.Components;

namespace convoview.Pages
{

    public partial class Index
    {
        [Inject]
        private convoview.Auxiliar.Campos campo { get; set; }
        
    }
}
