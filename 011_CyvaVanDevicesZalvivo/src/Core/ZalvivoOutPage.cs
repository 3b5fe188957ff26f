/*
 * Internal output pages, numbered implicitly from zero in the declared order.
 */
namespace CyvaVan.Devices.Zalvivo.Core
{
    internal enum ZalvivoOutPage
    {
        PLUS12V,
        PLUS5V,
        PLUS3V,
        MINUS12V,
        /// <summary>
        /// PLUS5VSB has the value 4.
        /// </summary>
        PLUS5VSB
    }
}
