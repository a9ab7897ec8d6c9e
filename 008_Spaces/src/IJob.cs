/*
 * Unit-of-work contract with one parameterless Execute call that returns nothing.
 */
namespace Spaces
{
    public interface IJob
    {
        void Execute();
    }
}
