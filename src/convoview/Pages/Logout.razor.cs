/*
 * Signs the user out as soon as the page initializes, then returns to the app root.
 */
using System.Threading.Tasks;
using convoview.Auth;
using Microsoft.AspNetCore.Components;

namespace convoview.Pages
{
    partial class Logout
    {
        [Inject]
        private NavigationManager? navigationManager { get; set; }

        [Inject]
        private ILoginService? loginService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await loginService.Logout();
            // Runs only after Logout completes; empty path means the base URI, without forced
            // reload.
            navigationManager.NavigateTo("", false, false);
        }
    }
}
