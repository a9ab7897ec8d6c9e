/*
 * Declares an empty internal class with no members in NetDisk.Controls.
 */
namespace NetDisk.Controls
{
    class BlogMaster
    {
    }
}
