/*
 * Acts as both the authentication state provider and the login service, so the object that stores
 * or drops the token also raises the change notice that the cascading authentication state listens
 * to. Each state read goes back to localStorage and rebuilds the user, setting the bearer header
 * again as it does so, so a fresh HttpClient after a page reload gets the header on the first
 * read.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Security.Claims;
using convoview.Auxiliar;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;

namespace convoview.Auth
{
    /// <summary>
    /// The token is kept in the browser's localStorage and sent as the bearer header of the shared
    /// HttpClient; the user, with its roles and e-mail, comes from the token's claims.
    /// </summary>
    public class ProveedorAutenticacionJWT : AuthenticationStateProvider, ILoginService
    {
        public static readonly string TOKENKEY = "TOKENKEY";
        private readonly IJSRuntime js;
        private readonly HttpClient httpClient;

        public ProveedorAutenticacionJWT(IJSRuntime js, HttpClient httpClient)
        {
            this.js = js;
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Built anew on each use; an identity with no authentication type reports IsAuthenticated
        /// as false.
        /// </summary>
        private AuthenticationState Anonimo => new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            var token = await js.InvokeAsync<string>("localStorage.getItem", TOKENKEY);
            // getItem gives null for a missing key, and an empty value also counts as signed out.
            if (string.IsNullOrEmpty(token))
            {
                return Anonimo;
            }
            return ConstruirAuthenticationState(token);
        }

        private AuthenticationState ConstruirAuthenticationState(string token)
        {
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
            // ReadJwtToken decodes the payload and throws on text that is not a well-formed JWT.
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims;
            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt")));
        }

        public async Task Login(Token token)
        {
            // The token is stored before notifying, so listeners that read the state again find
            // the new token.
            await js.InvokeVoidAsync("localStorage.setItem", TOKENKEY, token.token);
            var authState = ConstruirAuthenticationState(token.token);
            NotifyAuthenticationStateChanged(Task.FromResult(authState));
        }

        public async Task Logout()
        {
            await js.InvokeVoidAsync("localStorage.removeItem", TOKENKEY);
            httpClient.DefaultRequestHeaders.Authorization = null;
            NotifyAuthenticationStateChanged(Task.FromResult(Anonimo));
        }
    }
}
