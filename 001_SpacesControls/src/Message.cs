/*
 * Internal class with no state and only a parameterless constructor.
 */
namespace Spaces.Controls
{
    class Message
    {
        public Message()
        {
        }
    }
}
