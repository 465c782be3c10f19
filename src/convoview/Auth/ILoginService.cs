/*
 * Contract for signing in with a Token and signing out; ProveedorAutenticacionJWT implements it.
 */
using convoview.Auxiliar;

namespace convoview.Auth
{
    public interface ILoginService
    {
        Task Login(Token token);
        Task Logout();
    }
}
