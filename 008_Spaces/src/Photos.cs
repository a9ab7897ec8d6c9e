/*
 * Forwards each album and photo request unchanged to the configured data provider, which does the
 * querying; nothing is cached or checked here.
 */
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// Albums (photo categories) and their photos, read through the data provider.
    /// </summary>
    public static class Photos
    {
        public static List<Photo> GetPhotos(string account, int classID)
        {
            return SpacesDataProvider.Instance().Photo_GetPhotos(account, classID);
        }

        /// <summary>
        /// Paging and tag criteria come in the query object, which the provider reads.
        /// </summary>
        public static List<Photo> GetPageByTag(PageQuery query)
        {
            return SpacesDataProvider.Instance().GetPhotoPageByTag(query);
        }

        public static List<PhotoCategory> GetCategories(string account)
        {
            return SpacesDataProvider.Instance().Photo_GetCategories(account);
        }

        public static Photo GetPhoto(int photoID)
        {
            return SpacesDataProvider.Instance().Photo_GetPhoto(photoID);
        }
    }
}
