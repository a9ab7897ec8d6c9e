/*
 * Data-access contracts for clubs. IClubActivtity covers a club activity and its comments, images
 * and members. IClubProvider adds forums, topics and replies, club membership, applications,
 * invitations and permissions, plus one monthly blog post listing. Because IClubProvider inherits
 * IClubActivtity, an implementer must supply every activity method as well. Items are addressed by
 * club, forum, topic or activity numbers and by account strings, while searches take query
 * objects.
 */
using System.Collections.Generic;

namespace Spaces
{
    public interface IClubActivtity
    {
        void Club_Activtiy_Create(Club.Activity a);
        /// <summary>
        /// Get and delete take the club ID along with the activity ID, but comment, image and
        /// member calls address the activity by its ID alone.
        /// </summary>
        Club.Activity Club_Activtiy_Get(int clubID, int id, bool detail);
        void Club_Activtiy_Delete(int clubID, int id);
        List<Club.Activity> Club_SearchActivtiy(Club.ActivtiyQuery query);
        List<Club.ActivityComment> Club_Activity_GetComments(Club.ActivtiyCommentQuery query);
        void Club_Activity_DeleteComments(int activityID, int commentID);
        void Club_Activity_AddComments(Club.ActivityComment comment);
        void Club_Activity_AddImage(Club.ActivityImage aimg);
        void Club_Activity_DeleteImage(int activityID, int imgID);
        List<Club.ActivityImage> Club_Activity_GetImages(Club.ActivityImageQuery query);
        /// <summary>
        /// Apply takes only an activity ID and an account, while Join takes a whole ActivityMember,
        /// so the two calls carry different data.
        /// </summary>
        void Club_Activity_Apply(int activityID, string account);
        void Club_Activity_Join(Club.ActivityMember m);
        void Club_Activity_DeleteMember(int activityID, string account);
    }

    /// <summary>
    /// Any object typed as IClubProvider also answers every IClubActivtity call.
    /// </summary>
    public interface IClubProvider : IClubActivtity
    {
        void Bbs_AddManage(int forumID, string account);
        void Bbs_AddReply(BBS.PostItem p);
        int Bbs_CreateTopic(BBS.Topic t);
        int Bbs_CreateForum(BBS.Forum f);
        void Bbs_UpdateForum(BBS.Forum f);
        List<Club.ClubInfo> SearchClubs(Club.ClubQuery query);
        int Bbs_DeleteForum(int fid);
        void Bbs_DelReply(int id);
        void Bbs_DelTopic(int id);
        BBS.Topic Bbs_GetTopic(int id);
        void Bbs_MoveForum(int sid, int fid);
        List<TagItem> Bbs_GetForumTags(int clubID, int forumID, int count, string account);
        List<BBS.Forum> Bbs_GetForums(int parentID);
        BBS.PostItem bbs_GetPostItem(int id, bool isReply);
        /// <summary>
        /// These three listing calls all take ForumThreadQuery as their filter.
        /// </summary>
        List<BBS.Topic> Bbs_GetPostPaged(ForumThreadQuery query);
        List<BBS.Topic> bbs_GetPostByStatus(ForumThreadQuery query);
        List<BBS.PostItem> Bbs_GetPostViewPaged(ForumThreadQuery query);
        BBS.UserForumConfig Bbs_GetUserForumConfig(string account);
        void Bbs_SetTopicStatus(int topicID, BBS.BbsPostStatus s);
        void Bbs_UpdateUserForumConfig(BBS.UserForumConfig ufc);
        /// <summary>
        /// Takes the year and month as separate ints and returns WeblogPost items rather than forum
        /// types.
        /// </summary>
        List<WeblogPost> Blog_GetAllPostsByMonth(int blogID, int Year, int Month);
        int Club_CreateForum(Club.ClubForum forum);
        List<Club.ClubForum> Club_GetClubForums(int clubID);
        Club.ClubMember Club_GetClubMember(int clubID, string account);
        void Club_DeleteMember(int clubID, string account);
        void Club_UpdateMember(Club.ClubMember member);
        Club.ClubInfo Club_GetInfo(int clubID);
        List<Club.ClubMember> Club_GetUsers(int clubID);
        int Club_Create(Club.ClubInfo info);
        int Club_Join(Club.ClubMember user);
        void Club_Update(Club.ClubInfo info);
        List<ClubPermission> Club_GetPermissions(int clubID);
        void Club_UpdatePermission(ClubPermission p);
        List<Club.ClubJoined> Club_GetClubsByJoined(string account);
        List<Club.ApplyJoin> Club_GetApplys(int clubID, string account);
        void Club_DeleteApply(int clubID, string account);
        void Club_SendApply(Club.ApplyJoin apply);
        /// <summary>
        /// Takes a club ID, an account and an isJoined flag, and returns ApplyJoin items in the
        /// same shape as Club_GetApplys.
        /// </summary>
        List<Club.ApplyJoin> Club_GetMyInvitation(int clubID, string account, bool isJoined);
        List<Club.ClubMember> Club_SearchMembers(Club.ClubMemberQuery query);
    }
}
