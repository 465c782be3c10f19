namespace convoview.Auxiliar
{
    public class HttpResponseWrapper<T>
    {
        public HttpResponseWrapper(T response, bool error, HttpResponseMessage httpResponseMessage)
        {
            Response = response;
            Error = error;
            HttpResponseMessage = httpResponseMessage;
        }

        public T Response { get; set; }
        public bool Error { get; set; }
        public HttpResponseMessage HttpResponseMessage { get; set; }

        /// <summary>
        /// The message is the text the server sent with the error status.
        /// </summary>
        public async Task<string> ObtenerMensajeError()
        {
            return await HttpResponseMessage.Content.ReadAsStringAsync();
        }
    }
}
