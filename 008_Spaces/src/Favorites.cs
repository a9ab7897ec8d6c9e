/*
 * Manages saved style favorites, each a FavLayout holding a theme and a layout for an account.
 * Loading, adding and deleting go straight to SpacesDataProvider. FavToUserConfig copies a
 * favorite onto a user's config and persists it through Users. AddLayoutToFav works the other way:
 * it snapshots the config into a new favorite and falls back to the default Spaces theme when the
 * config has no layout, then saves it through AddFavLayout.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    public static class Favorites
    {
        /// <summary>
        /// 获取用户的收藏
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static List<FavLayout> GetLayouts(string account, FavoriteFlag flag)
        {
            return SpacesDataProvider.Instance().Fav_GetLayouts(account, flag);
        }

        /// <summary>
        /// 获取用户的收藏
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static List<FavLayout> GetLayouts(string account)
        {
            // Without a flag, favorites of every kind are requested via FavoriteFlag.All.
            return SpacesDataProvider.Instance().Fav_GetLayouts(account, FavoriteFlag.All);
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        /// <param name="favID"></param>
        public static void DelFavLayout(int favID)
        {
            SpacesDataProvider.Instance().Fav_DelLayout(favID);
        }

        /// <summary>
        /// 添加收藏
        /// </summary>
        /// <param name="fav"></param>
        /// <returns></returns>
        public static int AddFavLayout(FavLayout fav)
        {
            return SpacesDataProvider.Instance().Fav_AddLayout(fav);
        }

        /// <summary>
        /// 将收藏中的风格应用到用户现在风格
        /// </summary>
        /// <param name="fav"></param>
        /// <param name="uc"></param>
        public static void FavToUserConfig(FavLayout fav, UserConfig uc)
        {
            // The passed UserConfig is modified in place before being saved, so the caller's
            // object already shows the favorite's theme and layout.
            uc.Theme = fav.Theme;
            uc.Layout = fav.Layout;
            Users.UpdateUserConfig(uc);
        }

        public static void AddLayoutToFav(string name, UserConfig uc)
        {
            // Without a flag, the entry is stored as FavoriteFlag.Favorites.
            AddLayoutToFav(name, uc, FavoriteFlag.Favorites);
        }


        /// <summary>
        /// 将用户，当前分配的风格加入到收藏中
        /// </summary>
        /// <param name="name"></param>
        /// <param name="uc"></param>
        public static void AddLayoutToFav(string name, UserConfig uc, FavoriteFlag flag)
        {
            FavLayout fav = new FavLayout();
            fav.Name = name;
            fav.Theme = uc.Theme;
            fav.Account = uc.Account;
            // The favorite is stamped with the time of this call.
            fav.FavDated = DateTime.Now;
            fav.FavoriteFlag = flag;

            UserLayout ul = new UserLayout();
            // A config with no layout gets one built from the default Spaces theme, where both
            // Style and Theme take the theme's Style value.
            if (uc.Layout == null)
            {
                Theme theme = Globals.GetThemes().GetDefaultTheme(ApplicationType.Spaces);
                ul.Style = theme.Style;
                ul.Layout = theme.Layout;
                ul.Theme = theme.Style;
                ul.Rows = theme.Rows;
            }
            else
            {
                // The freshly built UserLayout is discarded, and the favorite then refers to the
                // config's own layout object.
                ul = uc.Layout;
            }

            fav.Layout = ul;

            // The ID returned by AddFavLayout is not passed back to the caller.
            Favorites.AddFavLayout(fav);
        }
    }
}
