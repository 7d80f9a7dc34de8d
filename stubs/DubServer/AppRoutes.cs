// The program's own server: the routes ApiUtil, OperateHttpWeb, AlibabaLog and the rest call.
namespace DubServer
{
    public partial class Server
    {
        private void RegisterAppRoutes()
        {
        }
    }
}
