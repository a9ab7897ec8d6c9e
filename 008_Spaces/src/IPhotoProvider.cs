/*
 * Photo album storage contract: create, read, update and delete categories and photos, list them
 * by account and category, and search them with a PhotoQuery. Both create calls return an int.
 */
using System.Collections.Generic;

namespace Spaces
{
    public interface IPhotoProvider
    {
        int Photo_CreateCategory(PhotoCategory p);
        int Photo_CreatePhoto(Photo p);
        void Photo_DelCategory(int id);
        void Photo_DelPhoto(int photoID);
        List<Photo> SearchPhotos(PhotoQuery query);
        List<Photo> Photo_GetPhotos(string account, int categoryID);
        List<PhotoCategory> Photo_GetCategories(string account);
        void Photo_UpdateCategory(PhotoCategory p);
        void Photo_UpdatePhoto(Photo p);
        Photo Photo_GetPhoto(int photoID);
        PhotoCategory Photo_GetCategory(int id);
    }
}
