// Stand-in for the host's registration library (not here): the plug-in only passes this on.
namespace Syvetix.Registration
{
    public class RegistrationInfo
    {
    }
}
