// A namespace that BlogCalendar.cs imports with a using directive although no type of it is
// used. Declaring it (empty) lets that directive compile.
namespace Spaces.Common { }
