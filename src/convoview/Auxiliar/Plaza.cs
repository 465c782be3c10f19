/*
 * Client-side record of a position, carrying its call's name, period and city, and CatPlaza, which
 * groups positions under one position category. Every field apart from Enabled is a string,
 * EsPostulado included, so callers must compare it as text rather than as a flag.
 */
namespace convoview.Auxiliar
{
    public class Plaza
    {
        public string Id_plaza { get; set; }
        public string Nomb_plaza { get; set; }
        public string Desc_plaza { get; set; }
        public string Sala_plaza { get; set; }
        public string Desc_contrato { get; set; }
        public string Desc_dedi { get; set; }
        public string Desc_pcat { get; set; }
        public string Ciudad { get; set; }
        public string Periodo { get; set; }
        public string Nomb_convo { get; set; }
        public string Desc_convo { get; set; }
        public string EsPostulado { get; set; }
        public string IdConvo { get; set; }
        public string IdCatPlaza { get; set; }
        public string IdContrato { get; set; }
        public string IdDedi { get; set; }
        public bool Enabled { get; set; }
    }

    public class CatPlaza
    {
        public string IdCat { get; set; }
        public string NombCat { get; set; }
        public Plaza[] Plazas { get; set; }
    }
}
