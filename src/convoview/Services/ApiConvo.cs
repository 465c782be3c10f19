/*
 * Wraps each HTTP call the app makes to the calls API and returns an HttpResponseWrapper holding a
 * body, an error flag taken from the status code, and the raw response. Callers pass absolute
 * URLs; Url keeps only their path and query and puts them on the injected client's base address,
 * so the host written at call sites does not decide where requests go. The typed methods parse a
 * success body with case-insensitive System.Text.Json and give default on failure. The auth,
 * offer-list, GetPlaza, Put and single-type string Post methods return the raw body text whatever
 * the status.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Forms;
using convoview.Auxiliar;

namespace convoview.Services
{
    /// <summary>
    /// The generic methods and GetPlaza use the injected HttpClient with whatever configuration it
    /// has, so the position view knows whether the signed-in user applied. Login, ValLogin,
    /// Register and the offer lists each build a bare new HttpClient, so those requests carry none
    /// of it and need absolute URLs.
    /// </summary>
    public class ApiConvo : IApiConvo
    {
        /// <summary>
        /// Injected client used by the generic methods and GetPlaza; its BaseAddress is also what
        /// Url reads for every method, including those that send through a local HttpClient.
        /// </summary>
        private readonly HttpClient httpClient;
        public ApiConvo(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Every request goes to the configured API address, the injected HttpClient's base
        /// address, with the path and query that the caller wrote.
        /// </summary>
        private string Url(string url) => new Uri(httpClient.BaseAddress, new Uri(url).PathAndQuery).ToString();

        /// <summary>
        /// Builds a new options object on each read; case-insensitive matching lets camelCase JSON
        /// fill PascalCase properties.
        /// </summary>
        private JsonSerializerOptions OpcionesPorDefectoJSON => new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };

        /* Login */

        public async Task<HttpResponseWrapper<object>> Login(string correo)
        {
            using var httpClient = new HttpClient();
            //url
            var request = new HttpRequestMessage(HttpMethod.Post, Url("https://convocatorias.example/apiconvo/api/auth/login"));
            // Serializes an anonymous object, giving a body with one member named correo; a null
            // encoding means UTF-8.
            var content = new StringContent(JsonSerializer.Serialize(new { correo }), null, "application/json");
            request.Content = content;
            var response = await httpClient.SendAsync(request);

            // The body is read whatever the status, so on failure the wrapper carries the server's
            // error text; it is read before the local client is disposed at method end.
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }

        public async Task<HttpResponseWrapper<object>> ValLogin(string correo, string otp, string hotp)
        {
            using var httpClient = new HttpClient();
            //url
            var request = new HttpRequestMessage(HttpMethod.Post, Url("https://convocatorias.example/apiconvo/api/auth/valotp"));
            // otp and hotp travel with the email in one JSON object, with members named exactly as
            // these parameters.
            var content = new StringContent(JsonSerializer.Serialize(new { correo, otp, hotp }), null, "application/json");
            request.Content = content;
            var response = await httpClient.SendAsync(request);

            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }
        /* Register */

        public async Task<HttpResponseWrapper<object>> Register(string dni, string nombres, string apellidos, string correo, string celular)
        {
            using var httpClient = new HttpClient();
            //url
            var request = new HttpRequestMessage(HttpMethod.Post, Url("https://convocatorias.example/apiconvo/api/auth/register"));
            // Body member names are the parameter names, lowercase as written.
            var content = new StringContent(JsonSerializer.Serialize(new
            {
                dni,
                nombres,
                apellidos,
                correo,
                celular
            }), null, "application/json");
            request.Content = content;
            var response = await httpClient.SendAsync(request);
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }


        /*Get ofertas UNIDAD */
        public async Task<HttpResponseWrapper<object>> GetConvocatoriasAbiertas()
        {
            // A GET with no body; the caller gets the raw JSON text to parse itself.
            using var httpClient = new HttpClient();
            //url
            var request = new HttpRequestMessage(HttpMethod.Get, Url("https://convocatorias.example/apiconvo/api/convocatoria"));
           
            var response = await httpClient.SendAsync(request);
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }

        public async Task<HttpResponseWrapper<object>> GetTodasConvocatorias()
        {
            // Same request as the open list but on the /all path.
            using var httpClient = new HttpClient();
            //url
            var request = new HttpRequestMessage(HttpMethod.Get, Url("https://convocatorias.example/apiconvo/api/convocatoria/all"));

            var response = await httpClient.SendAsync(request);
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }
        /*Fin ofertas UNIDAD */


        public async Task<HttpResponseWrapper<TResponse>> PostUpload<T, TResponse>(string url, MultipartFormDataContent archivo)
        {
            // The caller's form is sent as given and left undisposed here; the Upload page
            // disposes it afterwards.
            var responseHttp = await httpClient.PostAsync(Url(url), archivo);
            if (responseHttp.IsSuccessStatusCode)
            {
                var respuesta = await DeserializarRespuesta<TResponse>(responseHttp, OpcionesPorDefectoJSON);
                return new HttpResponseWrapper<TResponse>(respuesta, false, responseHttp);
            }
            else
            {
                // On failure the body is not read, so any server message has to come from the raw
                // response kept in the wrapper.
                return new HttpResponseWrapper<TResponse>(default, !responseHttp.IsSuccessStatusCode, responseHttp);
            }
        }

        /*Get Genérico*/
        public async Task<HttpResponseWrapper<T>> Get<T>(string url)
        {
            // Error is true for any non-2xx status, and the body is then left unread.
            var respuestaHTTP = await httpClient.GetAsync(Url(url));
            if (respuestaHTTP.IsSuccessStatusCode)
            {
                var response = await DeserializarRespuesta<T>(respuestaHTTP, OpcionesPorDefectoJSON);
                return new HttpResponseWrapper<T>(response, false, respuestaHTTP);
            }
            else
            {
                return new HttpResponseWrapper<T>(default, true, respuestaHTTP);
            }
        }

        /* Get VACANTE DETALLE A MOSTRAR */

        public async Task<HttpResponseWrapper<object>> GetPlaza(string endpoint)
        {
            //url
            var request = new HttpRequestMessage(HttpMethod.Get, Url(endpoint));
            // Returns the raw body text even when the status is a failure.
            var response = await httpClient.SendAsync(request);
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }
        /* FIN Get VACANTE DETALLE A MOSTRAR */

        /* Form POST para crear fichas */
        public async Task<HttpResponseWrapper<object>> Post<T>(string url, T enviar)
        {
            // Serialized with default options, so member names go out exactly as declared on T.
            var enviarJSON = JsonSerializer.Serialize(enviar);
            var enviarContent = new StringContent(enviarJSON, Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(Url(url), enviarContent);
            // The body is never read and the wrapper's value is null; callers learn only the
            // outcome from the flag and raw response.
            return new HttpResponseWrapper<object>(null, !response.IsSuccessStatusCode, response);
        }

        public async Task<HttpResponseWrapper<object>> Post<T>(string url, string param)
        {
            // param must already be JSON text; it is sent unchanged as UTF-8.
            var enviarContent = new StringContent(param, Encoding.UTF8, "application/json");
            var response = await httpClient.PostAsync(Url(url), enviarContent);
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }

        /// <summary>
        /// Serializes T like the Post above, and reads a TResponse from the body only on success.
        /// </summary>
        public async Task<HttpResponseWrapper<TResponse>> Post<T, TResponse>(string url, T enviar)
        {
            var enviarJSON = JsonSerializer.Serialize(enviar);
            var enviarContent = new StringContent(enviarJSON, Encoding.UTF8, "application/json");
            var responseHttp = await httpClient.PostAsync(Url(url), enviarContent);
            if (responseHttp.IsSuccessStatusCode)
            {
                var respuesta = await DeserializarRespuesta<TResponse>(responseHttp, OpcionesPorDefectoJSON);
                return new HttpResponseWrapper<TResponse>(respuesta, false, responseHttp);
            }
            else
            {
                return new HttpResponseWrapper<TResponse>(default, !responseHttp.IsSuccessStatusCode, responseHttp);
            }
        }

        /// <summary>
        /// Same as the typed Post above, but with a ready-made JSON string as the body.
        /// </summary>
        public async Task<HttpResponseWrapper<TResponse>> Post<T, TResponse>(string url, string param)
        {
            var enviarContent = new StringContent(param, Encoding.UTF8, "application/json");
            var responseHttp = await httpClient.PostAsync(Url(url), enviarContent);
            if (responseHttp.IsSuccessStatusCode)
            {
                var respuesta = await DeserializarRespuesta<TResponse>(responseHttp, OpcionesPorDefectoJSON);
                return new HttpResponseWrapper<TResponse>(respuesta, false, responseHttp);
            }
            else
            {
                return new HttpResponseWrapper<TResponse>(default, !responseHttp.IsSuccessStatusCode, responseHttp);
            }
        }


        /// <summary>
        /// Only TResponse shapes the result; on success the whole body is parsed into it, and the
        /// Upload page reads its Respuesta this way.
        /// </summary>
        public async Task<HttpResponseWrapper<TResponse>> Get<T, TResponse>(string url)
        {
            var responseHttp = await httpClient.GetAsync(Url(url));
            if (responseHttp.IsSuccessStatusCode)
            {
                var response = await DeserializarRespuesta<TResponse>(responseHttp, OpcionesPorDefectoJSON);
                return new HttpResponseWrapper<TResponse>(response, false, responseHttp);
            }
            else
            {
                return new HttpResponseWrapper<TResponse>(default, !responseHttp.IsSuccessStatusCode, responseHttp);
            }
        }

        /* Delete */
        public async Task<HttpResponseWrapper<T>> Delete<T>(string url)
        {
            // Both branches return a default value; success or failure shows only through the flag
            // and the raw response.
            var responseHTTP = await httpClient.DeleteAsync(Url(url));
            if (responseHTTP.IsSuccessStatusCode)
            {
                return new HttpResponseWrapper<T>(default, false, responseHTTP);
            }
            else
            {
                return new HttpResponseWrapper<T>(default, true, responseHTTP);
            }
        }

        /* Put */
        public async Task<HttpResponseWrapper<object>> Put<T>(string url, string param)
        {
            var enviarContent = new StringContent(param, Encoding.UTF8, "application/json");
            // Returns the body text on any status, like the single-type string Post.
            var response = await httpClient.PutAsync(Url(url), enviarContent);
            return new HttpResponseWrapper<object>(await response.Content.ReadAsStringAsync(), !response.IsSuccessStatusCode, response);
        }

        private async Task<T> DeserializarRespuesta<T>(HttpResponseMessage httpResponse,
        JsonSerializerOptions jsonSerializerOptions)
        {
            // The whole body is buffered as a string before parsing; an empty or non-JSON body
            // makes Deserialize throw a JsonException that reaches the caller, while a literal
            // null gives default.
            var respuestaString = await httpResponse.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<T>(respuestaString, jsonSerializerOptions);
        }
    }
}
