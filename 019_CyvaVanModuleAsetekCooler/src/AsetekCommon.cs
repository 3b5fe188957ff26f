/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace CyvaVan.Module.AsetekCooler
{
    class AsetekCommon
    {
        public AsetekCommon()
        {
        }
    }
}
