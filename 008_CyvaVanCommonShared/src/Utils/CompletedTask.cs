using System.Threading.Tasks;

namespace CyvaVan.Common.Shared.Utils
{
    /// <summary>
    /// Collection of completed tasks avoiding unnecessary allocations when task is really a constant.
    /// </summary>
    public static class CompletedTask
    {
        /// <summary>
        /// Empty task 
        /// </summary>
        public static readonly Task Empty = Task.FromResult<object>(null);

        /// <summary>
        /// Boolean completed task containing false.
        /// </summary>
        public static readonly Task<bool> False = Task.FromResult(false);

        /// <summary>
        /// Boolean completed task containing true.
        /// </summary>
        public static readonly Task<bool> True = Task.FromResult(true);
    }
}
