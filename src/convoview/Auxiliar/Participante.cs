/*
 * Applicant profile fields; Program registers one instance per scope, which the registration page
 * fills and then updates with the e-mail.
 */
namespace convoview.Auxiliar
{
    public class Participante
    {
        public string Dni_part { get; set; }
        public string Nomb_part { get; set; }
        public string Apel_part { get; set; }
        public string Email_part { get; set; }
        public string Tele_part { get; set; }
        public bool Is_participante { get; set; }
    }
}
