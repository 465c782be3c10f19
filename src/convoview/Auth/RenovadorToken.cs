namespace convoview.Auth
{
    /// <summary>
    /// Injected by the received-applications page; it holds no member yet.
    /// </summary>
    public class RenovadorToken
    {
    }
}
