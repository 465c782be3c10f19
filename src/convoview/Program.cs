/*
 * Starts the Blazor WebAssembly app: it mounts App on the #app element and HeadOutlet after head,
 * registers the services, and then runs the host. In the browser a scoped service lives as long as
 * the app does, so the form and applicant models registered here carry their data from one page to
 * the next.
 */
using convoview.Auth;
using convoview.Auxiliar;
using convoview.Services;
using CurrieTechnologies.Razor.SweetAlert2;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace convoview
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");

            ConfigureServices(builder.Services, builder.Configuration);

            await builder.Build().RunAsync();
        }

        /// <summary>
        /// The API's address comes from the UrlApiConvo setting (wwwroot/appsettings.json).
        /// </summary>
        public static void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
            // new Uri throws when UrlApiConvo is missing, at the first resolve of HttpClient;
            // relative request URLs resolve against this address.
            services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(configuration["UrlApiConvo"]) });
            services.AddScoped<IApiConvo, ApiConvo>();

            services.AddAuthorizationCore();
            services.AddCascadingAuthenticationState();
            services.AddScoped<ProveedorAutenticacionJWT>();
            // Both contracts forward to the single provider instance, so the notifications raised
            // by Login reach the components that read the state.
            services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<ProveedorAutenticacionJWT>());
            services.AddScoped<ILoginService>(sp => sp.GetRequiredService<ProveedorAutenticacionJWT>());
            services.AddScoped<RenovadorToken>();

            services.AddScoped<SweetAlertService>();
            services.AddScoped<Campos>();
            services.AddScoped<CamposVal>();
            services.AddScoped<Participante>();
            services.AddScoped<FArchivos>();
            services.AddScoped<Postulaciones>();
        }
    }
}
