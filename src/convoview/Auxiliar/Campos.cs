/*
 * Form models for the sign-in e-mail and for the code check; Program registers both per scope, so
 * the pages that inject them share one instance.
 */
using System.ComponentModel.DataAnnotations;

namespace convoview.Auxiliar
{
    public class Campos
    {
        [Required(ErrorMessage = "Ingrese su correo electrónico")]
        [EmailAddress(ErrorMessage = "El correo electrónico no es válido")]
        public string Email { get; set; }
    }

    public class CamposVal
    {
        public string CodigoVal { get; set; }
        public string CodigoHash { get; set; }
        public bool Registrar { get; set; }
    }
}
