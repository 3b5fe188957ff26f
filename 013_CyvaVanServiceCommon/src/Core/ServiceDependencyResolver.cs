namespace CyvaVan.Service.Common.Core
{
    using System.Diagnostics.CodeAnalysis;
    using Ninject;

    /// <summary>
    /// The service's dependency resolver implemented with the Ninject ioc container.
    /// </summary>
    [SuppressMessage(category: "StyleCop.CSharp.MaintainabilityRules", checkId: "SA1402:File may only contain a single type", Justification = "Cannot compile or execute with ProjectReferences if exporting as is.")]
    public class ServiceDependencyResolver : IServiceDependencyResolver
    {
        /// <summary>
        /// Every Resolve call goes through this kernel, so what it returns depends on the bindings
        /// registered on the kernel passed in.
        /// </summary>
        private readonly IKernel kernel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDependencyResolver" /> class.
        /// </summary>
        /// <param name="kernel">Provides access to the Ninject ioc container.</param>
        public ServiceDependencyResolver(IKernel kernel)
        {
            this.kernel = kernel;
        }

        /// <summary>
        /// Resolves requests for the
        /// provided implementation.
        /// </summary>
        /// <typeparam name="T">The type being requested to be resolved.</typeparam>
        /// <returns>The instance of the requested type.</returns>
        public T Resolve<T>()
        {
            // Each call asks Ninject afresh; whether the same instance comes back depends on the
            // binding's scope, not on this class.
            return this.kernel.Get<T>();
        }
    }
}
