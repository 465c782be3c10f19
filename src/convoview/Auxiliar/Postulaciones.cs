/*
 * Postulaciones is one application as the applicant sees it, holding the position and call details
 * plus marc_temp, all as strings. CatPostulado, PlazaPostulado and PartPost nest three levels
 * deep, from category to position to applicant. Each PartPost keeps the contact data, the
 * application date and the CV file as strings. Program registers Postulaciones per scope, so every
 * page that injects it shares one instance.
 */
namespace convoview.Auxiliar
{
    public class Postulaciones
    {
        public string Nomb_convo { get; set; }
        public string Nomb_plaza { get; set; }
        public string marc_temp { get; set; }
        public string Desc_plaza { get; set; }
        public string Desc_contrato { get; set; }
        public string Desc_dedi { get; set; }
        public string Desc_pcat { get; set; }
        public string Ciudad { get; set; }
        public string Periodo { get; set; }
    }

    /// <summary>
    /// Applications received, by position category and position.
    /// </summary>
    public class CatPostulado
    {
        public string IdPlazaCat { get; set; }
        public string NombPlazaCat { get; set; }
        public PlazaPostulado[] PlazaPostulado { get; set; }
    }

    public class PlazaPostulado
    {
        public string IdPlaza { get; set; }
        public string NombPlaza { get; set; }
        /// <summary>
        /// Null when nobody applied to the position.
        /// </summary>
        public PartPost[] PartPost { get; set; }
    }

    public class PartPost
    {
        public string NombreParticipante { get; set; }
        public string EmailParticipante { get; set; }
        public string TeleParticipante { get; set; }
        public string FechaPostula { get; set; }
        public string FileCurriculum { get; set; }
    }
}
