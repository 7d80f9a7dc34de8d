// The vendor speech servers: each vendor's request shape, answered with espeak-ng speech.
namespace DubServer
{
    public partial class Server
    {
        private void RegisterVendorRoutes()
        {
        }
    }
}
