/*
 * A contract for an element that shows text: settable Visible and Text, plus read-only access to a
 * Control object.
 */
namespace Spaces.Controls
{
    public interface IText
    {
        bool Visible
        {
            get;
            set;
        }

        string Text
        {
            get;
            set;
        }

        System.Web.UI.Control Control
        {
            get;
        }
    }
}
