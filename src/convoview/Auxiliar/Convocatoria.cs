/*
 * Client-side record of a convocatoria: every field is a string except the place count and
 * Enabled, so the dates must be parsed before they are compared.
 */
namespace convoview.Auxiliar
{
    public class Convocatoria
    {
        public string Id_convo { get; set; }
        public string Nomb_convo { get; set; }
        public string Desc_convo { get; set; }
        public string Fini_convo { get; set; }
        public string Ffin_convo { get; set; }
        public string Periodo { get; set; }
        public string Desc_cat { get; set; }
        public int CantPlazas { get; set; }
        public bool Enabled { get; set; }
        public string IdCategoria { get; set; }
        public string IdDepart { get; set; }
    }
}
