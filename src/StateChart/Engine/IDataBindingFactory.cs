/*
 * An interface with no members, implemented by DataBindingFactory.
 */
namespace GalsaNia.StateChart.Engine
{
    public interface IDataBindingFactory
    {
    }
}
