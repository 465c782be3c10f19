/*
 * Every method answers with an HttpResponseWrapper, so a caller checks Error, and reads the
 * server's message on failure, before using Response. The named methods and the single-type Post
 * and Put overloads type Response as object.
 */
using convoview.Auxiliar;

namespace convoview.Services
{
    public interface IApiConvo
    {
        Task<HttpResponseWrapper<object>> Login(string correo);
        Task<HttpResponseWrapper<object>> ValLogin(string correo, string otp, string hotp);
        Task<HttpResponseWrapper<object>> Register(string dni, string nombres, string apellidos, string correo, string celular);
        Task<HttpResponseWrapper<object>> GetConvocatoriasAbiertas();
        Task<HttpResponseWrapper<object>> GetTodasConvocatorias();
        Task<HttpResponseWrapper<TResponse>> PostUpload<T, TResponse>(string url, MultipartFormDataContent archivo);
        Task<HttpResponseWrapper<T>> Get<T>(string url);
        Task<HttpResponseWrapper<object>> GetPlaza(string endpoint);
        Task<HttpResponseWrapper<object>> Post<T>(string url, T enviar);
        /// <summary>
        /// T appears in no parameter, so it cannot be inferred; a call such as Post(url, text)
        /// binds to the overload above, with T as string.
        /// </summary>
        Task<HttpResponseWrapper<object>> Post<T>(string url, string param);
        Task<HttpResponseWrapper<TResponse>> Post<T, TResponse>(string url, T enviar);
        Task<HttpResponseWrapper<TResponse>> Post<T, TResponse>(string url, string param);
        Task<HttpResponseWrapper<TResponse>> Get<T, TResponse>(string url);
        Task<HttpResponseWrapper<T>> Delete<T>(string url);
        Task<HttpResponseWrapper<object>> Put<T>(string url, string param);
    }
}
