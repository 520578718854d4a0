/*
 * Registration contract that maps a service type to a class implementing it with a parameterless
 * constructor.
 */
namespace TorsaNor.Foundation
{
    public interface IApplicationContainer
    {
        void Register<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService, new();
    }
}
