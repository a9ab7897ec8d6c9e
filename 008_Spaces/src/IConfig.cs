/*
 * Configuration contract: the application type, a settable user layout, and module lookup by name.
 */
namespace Spaces
{
    public interface IConfig
    {
        ApplicationType ApplicationType { get; }
        UserLayout Layout { get; set; }
        bool ModuleExists(string moduleName);
    }
}
