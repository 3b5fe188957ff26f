/*
 * Declares a generic contract that returns an instance for a requested type.
 */
namespace CyvaVan.Service.Common.Core
{
    public interface IServiceDependencyResolver
    {
        T Resolve<T>();
    }
}
