/*
 * Static entry point for club (圈子) work: creating a club, reading and changing member-group
 * permissions, membership, join applications and invitations, and club search. Most methods pass
 * one call straight to the data provider returned by SpacesDataProvider.Instance(). CreateClub
 * chains several provider calls, and each one needs the id returned by the one before it. Club
 * info and the older member lists are read cache-aside through IFCache, under keys built by
 * IFCache.KeyWords. Update removes the club-info entry after writing. Join requests and
 * invitations are both ApplyJoin records, told apart by JoinMode and sent through SendApply.
 */
using System;
using System.Collections.Generic;
using Spaces.BBS;

namespace Spaces.Club
{
    /// <summary>
    /// 封装了圈子的操作,使用了IFCache
    /// </summary>
    public  class Clubs
    {
        #region 两个新增功能
        /// <summary>
        /// 创建圈子要所执行的操作
        /// </summary>
        /// <returns>返回次圈子的编号</returns>
        public static int CreateClub(ClubInfo info) {
            //创建圈子
            Spaces.Data.ISpacesProvider provider = SpacesDataProvider.Instance();
            // The new club id returned here links the discussion area and the owner's member row
            // to the club, and CreateClub also returns it, so this call must come first.
            int cID = provider.Club_Create(info);
            //创建讨论区
            ClubForum f = new ClubForum();
            f.Name = info.Name + "讨论区";
            f.ClubID = cID;
            f.Description = info.Description;
            // The discussion area's id becomes the ParentID of the default BBS board, so this call
            // must run before Forums.CreateForum.
            int clubF =  provider.Club_CreateForum(f);
			Forum fclub = new Forum();

            fclub.ParentID = clubF;
            fclub.CreateDate = DateTime.Now;
            fclub.Name = info.Name +"默认版块";
            fclub.Description = info.Name + "默认版块";
            fclub.ForumType = ForumType.Club;
            fclub.Hidden = false;
            fclub.Locked = false;
			// The default board is created through the BBS Forums class as a ForumType.Club board
			// that is visible and unlocked. Its name and description are the club name plus
			// "默认版块".
			Forums.CreateForum(fclub);

            ClubMember user = new ClubMember();
            user.Account = info.Owner;
            user.Active = 1;
            user.AddDated = info.Created;
            user.ClubID = cID;
            user.Limlits = "";
            user.MemberType = ClubMemberType.Owner;
            // The creator joins through the same Club_Join path as any member, as an active Owner
            // with an empty Limlits string and AddDated taken from info.Created. Each step is a
            // separate provider call, and nothing here undoes earlier steps if a later one throws.
            Clubs.Club_Join(user);

            return cID;
        }

        /// <summary>
        /// 取得某个圈子某个用户组的权限信息
        /// </summary>
        /// <param name="clubID">圈子编号</param>
        /// <param name="memberType">用户组</param>
        /// <returns>返回权限信息,空则返回空的权限信息对象</returns>
        public static ClubPermission GetClubPermission(int clubID, ClubMemberType memberType)
        {
            // This is a linear scan that returns the first permission whose MemberType matches. It
            // relies on GetClubPermissions returning a list, because a foreach over null would
            // throw.
            List<ClubPermission> lst = GetClubPermissions(clubID);
            foreach (ClubPermission p in lst)
            {
                if (p.MemberType == memberType)
                    return p;
            }
            // When no group matches, a new default ClubPermission is returned instead of null, so
            // callers can read it without a null check.
            return new ClubPermission();
        }

        /// <summary>
        /// 取得某个圈子的权限信息列表
        /// </summary>
        /// <param name="clubID">圈子编号</param>
        /// <returns>返回权限信息列表,必定返回一个列表</returns>
        public static List<ClubPermission> GetClubPermissions(int clubID)
        {
           return Provider.Club_GetPermissions(clubID);
        }
        /// <summary>
        /// 更新权限信息
        /// </summary>
        public static void UpdatePermission(ClubPermission p)
        {
            Provider.Club_UpdatePermission(p);
        }
        #endregion
        #region 原有功能
        public static void Club_Join(ClubMember user)
        {
            SpacesDataProvider.Instance().Club_Join(user);
        }
        
        public static void Update(ClubInfo info)
        {
            // The provider is written first and the cached ClubInfo is removed afterwards, so the
            // next GetClubInfo reloads the updated row instead of serving the old copy.
            string cacheKey = IFCache.KeyWords.ClubKey(info.ClubID);
            Provider.Club_Update(info);
            IFCache.Remove(cacheKey);
        }

        public static ClubInfo GetClubInfo(int clubID) {
            string cacheKey = IFCache.KeyWords.ClubKey(clubID);
            // This uses the same ClubKey as Update. On a miss, the row is read from the provider
            // and stored with IFCache.Max.
            ClubInfo info = IFCache.Get(cacheKey) as ClubInfo;
            if (info == null)
            {
                info = SpacesDataProvider.Instance().Club_GetInfo(clubID);
                IFCache.Max(cacheKey, info);
            }
            return info;
        }
        /// <summary>
        /// 返回用户组对于的用户列表,如果用户组为所有则返回所有用户
        /// </summary>
        /// <param name="clubID">圈子编号</param>
        /// <param name="mt">用户组</param>
        /// <returns>Member对象列表</returns>
        [Obsolete("请使用新的,这个没处理翻页")]
        public static List<ClubMember> GetClubMembers(int clubID, ClubMemberType mt)
        {
            // Each club and member-type pair gets its own cache entry.
            string cacheKey = IFCache.KeyWords.ClubMembers(clubID,mt);
            List<ClubMember> list = IFCache.Get(cacheKey) as List<ClubMember>;
            if (list == null)
            {
                ClubMemberQuery query = new ClubMemberQuery();
                query.ClubID = clubID;
                // Only the first page of at most 10 members is fetched, and that page is what gets
                // cached and returned.
                query.PageSize = 10;
                query.PageIndex = 1;
                // For ClubMemberType.All the query's MemberType is left unset, so the provider is
                // not asked to filter by group.
                if (mt != ClubMemberType.All)
                    query.MemberType = mt;
                list = SearchMembers(query);
                // Nothing in this class removes this key, so Club_Join, UpdateMember and
                // DeleteMember do not refresh a list already cached here.
                IFCache.Insert(cacheKey, list);
            }
            return list;
        }
        /// <summary>
        /// 某用户在此圈子的信息
        /// </summary>
        /// <param name="clubID">圈子编号</param>
        /// <param name="account">用户名</param>
        public static ClubMember GetClubMember(int clubID, string account)
        {
            return Provider.Club_GetClubMember(clubID,account);
        }

        /// <summary>
        /// 判断是否是圈子成员
        /// </summary>
        public static bool IsClubMember(int clubID, string account)
        {
            // Any record the provider returns counts as membership, whatever its Active flag or
            // MemberType.
            if (GetClubMember(clubID, account) != null) return true;
            else return false;
        }
        /// <summary>
        /// 取得用户组的名称
        /// </summary>
        /// <param name="mtype">用户组</param>
        /// <returns>用户组名称</returns>
        public static String GetMemberLable(ClubMemberType mtype)
        {
            // Values that no case lists fall through to this label. For example, any member type
            // other than All, Distinguished, Member, Owner or Portreeve gives "游客".
            string lable = "游客";//默认为访客
            switch (mtype)
            {

                case ClubMemberType.All://所有
                    lable = "所有";
                    break;
                case ClubMemberType.Distinguished://贵宾
                    lable = "贵宾";
                    break;
                case ClubMemberType.Member://成员
                    lable = "成员";
                    break;
                case ClubMemberType.Owner://所有者
                    lable = "所有者";
                    break;
                case ClubMemberType.Portreeve://圈副
                    lable = "圈副";
                    break;
                default:
                    break;
            }
            return lable;
        }
        #endregion

        #region 申请与成员
        /// <summary>
        /// /根据用户名称返回该用户名下创建的所有圈子列表
        /// </summary>
        /// <param name="account">用户名称</param>
        public static List<ClubJoined> GetClubsByJoined(string account)
        {
            return Provider.Club_GetClubsByJoined(account);
        }
        /// <summary>
        /// 取得加入申请
        /// </summary>
        public static List<ApplyJoin> GetApplys(int clubID)
        {
            // "*" is passed as the account argument, whereas GetApply passes a real account name
            // to the same provider call.
            return Provider.Club_GetApplys(clubID, "*");
        }
        /// <summary>
        /// 取得某个审请
        /// </summary>
        public static ApplyJoin GetApply(int clubID,string account) {
            List<ApplyJoin> list = Provider.Club_GetApplys(clubID,account);
            // Only the first record is used. A null or empty result gives null.
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            else return null;
          
        }
        /// <summary>
        /// 是否有提前请求
        /// </summary>
        public static bool WaitVerify(int clubID, string account)
        {
            ApplyJoin join = GetApply(clubID, account);
            if (join == null)
                return false;
            else if (join.JoinMode == JoinMode.Apply && join.Status == ClubApplyStatus.Applying)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 某用户的加圈,退圈申请
        /// </summary>
        public static List<ApplyJoin> GetApplysByAccount(string account) {
            // -1 is passed as the club id, with the account as the only filter value.
            return Provider.Club_GetApplys(-1, account);
        }
        /// <summary>
        /// 删除某用户的加入申请
        /// </summary>
        public static void DeleteApply(int clubID, string account)
        {
            Provider.Club_DeleteApply(clubID, account);
        }
        /// <summary>
        /// 发送某个加入申请
        /// </summary>
        public static void SendApply(ApplyJoin apply)
        {
            Provider.Club_SendApply(apply);
        }
        /// <summary>
        /// 邀请符合加圈
        /// </summary>
        public static void Invitation(int clubID,string account,string desc)
        {
            ApplyJoin apply = new ApplyJoin();
            apply.Account = account;
            apply.ClubID = clubID;
            apply.Description = desc;
            apply.ApplyDated = DateTime.Now;
            apply.JoinMode = JoinMode.Invitation; //邀请
            apply.Status = ClubApplyStatus.Applying;
            // The record has the same shape as the one Apply builds, except for JoinMode.
            // ApplyDated is the current time, and JoinDated is a fixed constant rather than a real
            // join time.
            apply.JoinDated = new DateTime(1999, 9, 9);
            SendApply(apply);
        }

        /// <summary>
        /// Builds a pending ApplyJoin with JoinMode.Apply and sends it through SendApply, the same
        /// path Invitation uses.
        /// </summary>
        public static void Apply(int clubID, string account, string desc)
        {
            ApplyJoin apply = new ApplyJoin();
            apply.Account = account;
            apply.ClubID = clubID;
            apply.Description = desc;
            apply.ApplyDated = DateTime.Now;
            apply.JoinMode = JoinMode.Apply;
            apply.JoinDated = new DateTime(1999, 9, 9);
            apply.Status = ClubApplyStatus.Applying;
            SendApply(apply);
        }
        #region 一个功能函数2个方法 更新用户成员关系数据
        /// <summary>
        /// 更新用户成员关系
        /// </summary>
        public static void UpdateMember(ClubMember member)
        {
            Provider.Club_UpdateMember(member);
        }
        /// <summary>
        /// 取得是否有邀请记录出此ID记录的
        /// </summary>
        public static List<ApplyJoin> GetMyInvitation(int clubID, string account, bool isJoined)
        {
            return Provider.Club_GetMyInvitation(clubID, account, isJoined);
        }
            
            #endregion
        #region 取得关闭用户关系
        /// <summary>
        /// 删除用户成员关系
        /// </summary>
        public static void DeleteMember(int clubID, string account)
        {
            Provider.Club_DeleteMember(clubID, account);
        }
        #endregion

        /// <summary>
        /// 分页显示成员
        /// </summary>
        /// <param name="query">查询条件</param>
        public static List<ClubMember> MembersPage(ClubMemberQuery query)
        {
            // This gives the same result as SearchMembers, so paging depends entirely on the
            // PageSize and PageIndex set in the query.
            return SearchMembers(query);
        }
        /// <summary>
        /// 得到查询到用户列表
        /// </summary>
        /// <param name="query">查询条件</param>
        public static List<ClubMember> SearchMembers(ClubMemberQuery query)
        {
            return Provider.Club_SearchMembers(query);
        }

        public static IClubProvider Provider
        {
            // Each access calls SpacesDataProvider.Instance(). The property type IClubProvider
            // limits callers to the club members of that provider.
            get { return SpacesDataProvider.Instance(); }
        }

        /// <summary>
        /// 查找圈子(分页功能)
        /// </summary>
        /// <param name="query">查询条件</param>
        public static List<ClubInfo> SearchClubs(ClubQuery query)
        {
            return Provider.SearchClubs(query);
        }
        #endregion
    }
}
