/*
 * Exposes a static CreateLink that passes the link to the data provider and returns its integer
 * result.
 */
using Spaces.Blog;

namespace Spaces
{
    public class Links
    {
        /// <summary>
        /// 插入一个link
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public static int CreateLink(Link l)
        {
          return  SpacesDataProvider.Instance().CreateLink(l);

        }
    }
}
