/*
 * Theme contract: a settable name and the application type it belongs to.
 */
namespace Spaces
{
    public interface ITheme
    {
        string Name { get; set; }
        ApplicationType ApplicationType { get; set; }
    }
}
