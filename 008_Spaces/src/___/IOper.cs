/*
 * Declares an interface whose one method takes two objects and returns an object.
 */
namespace Spaces.没用的
{
    public interface IOper
    {
        object Oper(object o1, object o2);
    }
}
