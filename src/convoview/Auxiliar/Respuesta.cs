using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace convoview.Auxiliar
{
    public class Respuesta
    {
        /// <summary>
        /// Holds a Newtonsoft token whichever serializer read the response, so the pages can test
        /// it against null, read its members and turn it back into JSON text with ToString.
        /// </summary>
        [JsonConverter(typeof(ConvertidorData))]
        public dynamic data { get; set; }
    }

    public class Token
    {
        public string token { get; set; }
    }

    public class ConvertidorData : JsonConverter<object>
    {
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using var documento = JsonDocument.ParseValue(ref reader);
            return JToken.Parse(documento.RootElement.GetRawText());
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            writer.WriteRawValue(Newtonsoft.Json.JsonConvert.SerializeObject(value));
        }
    }
}
