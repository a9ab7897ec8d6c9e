/*
 * Pass-through from club pages to the data provider for reading one activity or searching
 * activities. No caching or checks happen here.
 */
using System;
using System.Collections.Generic;

namespace Spaces.Club
{
    /// <summary>
    /// 圈子活动
    /// </summary>
    public static class Activities
    {
        public static Activity GetActivity(int clubID, int id, bool detail)
        {
            return SpacesDataProvider.Instance().Club_Activtiy_Get(clubID, id, detail);
        }

        public static List<Activity> SearchActivity(ActivtiyQuery query)
        {
            return SpacesDataProvider.Instance().Club_SearchActivtiy(query);
        }
    }
}
