/*
 * An empty base type for errors; ServerError derives from it and adds the server's message.
 */
namespace TorroVel
{
    public class Error
    {
    }
}
