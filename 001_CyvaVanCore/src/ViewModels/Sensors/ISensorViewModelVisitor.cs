/*
 * Declares two Visit overloads. C# chooses between them at compile time from the static type of
 * the argument.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    public interface ISensorViewModelVisitor
    {
        void Visit(ISensorViewModel sensor);

        void Visit(FloatValueSensorViewModelBase sensor);
    }
}
