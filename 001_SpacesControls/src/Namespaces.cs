// Namespaces that files of this project import with a using directive although no type of
// theirs is used. Declaring them (empty) lets those directives compile.
namespace Spaces.Configuration { }
namespace Spaces.Common { }
namespace Spaces.Web { }
