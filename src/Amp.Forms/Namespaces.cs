// Namespaces the app imports (usings, XAML xmlns) without using anything from them.
namespace Amp.Forms
{
    public static class AmpForms
    {
    }
}

namespace Amp.Forms.Authentication
{
    public static class AmpAuthentication
    {
    }
}

namespace Amp.Forms.Behaviors
{
    public static class AmpBehaviors
    {
    }
}

namespace Amp.Forms.Services
{
    public static class AmpServices
    {
    }
}
