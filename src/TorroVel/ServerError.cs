namespace TorroVel
{
    /// <summary>
    /// An error the server answered with, carrying its message.
    /// </summary>
    public class ServerError : Error
    {
        public string ServerMessage { get; private set; }

        public ServerError(string serverMessage)
        {
            ServerMessage = serverMessage;
        }
    }
}
