// Namespaces that files of this project import with a using directive although no type of
// theirs is used. Declaring them (empty) lets those directives compile; an empty namespace
// is not written to the assembly, so other assemblies do not see them.
namespace Spaces.Configuration { }
namespace Spaces.Common { }
namespace Spaces.Core { }
namespace Spaces.Utility { }
namespace Spaces.Enum { }
namespace Maticsoft.Utility { }
