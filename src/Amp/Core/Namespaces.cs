// Namespaces the app imports without using anything from them.
namespace Amp.Core
{
    public static class AmpCore
    {
    }
}

namespace Amp.Http.Clients
{
    public static class AmpHttpClients
    {
    }
}
