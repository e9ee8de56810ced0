/*
 * An empty factory class that implements the empty IDataBindingFactory interface.
 */
namespace GalsaNia.StateChart.Engine
{
    public class DataBindingFactory : IDataBindingFactory
    {
    }
}
