// Stands in for the wrapper of the assistant sign-in SDK. The game only listens for its bind
// callback code; with no SDK there is no account, so nothing is ever sent on it.
public class NewAssistantManager
{
    /// <summary>Broadcast code of the bind-login result (bool success).</summary>
    public const ushort STR_CallBackBindLogin = 60002;
}
