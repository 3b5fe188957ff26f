/*
 * Pairs a Pro command code with its raw byte payload.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    public interface IAsetekCoolerProBuffer
    {
        AsetekCoolerProCommand Command { get; }
        byte[] Data { get; }
    }
}
