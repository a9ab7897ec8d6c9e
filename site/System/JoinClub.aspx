<%@ Page Language="C#" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Club" %>
<%-- Join a club (pop-up of ClubDescPart's lnkApply, ?ClubID=): an open club (VerifyType Public) takes the
     signed-in user as a member at once; any other club gets an application for its owner to accept. --%>
<script runat="server">
    private ClubInfo club;

    protected override void OnPreInit(EventArgs e)
    {
        base.OnPreInit(e);
        MasterPageFile = Globals.GetClubSkinPath() + "/ClubMaster.master";
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!User.Identity.IsAuthenticated)
        {
            SpacesContext.GoToLogin();
            return;
        }
        club = SpacesContext.Current.ClubInfo;
        ltlName.Text = HttpUtility.HtmlEncode(club.Name);
        if (club.IsMember(User.Identity.Name))
            Done("您已经是这个圈子的成员。");
        else if (Clubs.WaitVerify(club.ClubID, User.Identity.Name))
            Done("您的申请正在等待圈主审核。");
        else
            phApply.Visible = club.VerifyType != ClubVerifyType.Public;
    }

    private void Done(string msg)
    {
        ltlMsg.Text = msg;
        phForm.Visible = false;
    }

    protected void btnJoin_Click(object sender, EventArgs e)
    {
        if (club.VerifyType == ClubVerifyType.Public)
        {
            ClubMember member = new ClubMember();
            member.Account = User.Identity.Name;
            member.ClubID = club.ClubID;
            member.MemberType = ClubMemberType.Member;
            member.Active = 1;
            member.AddDated = DateTime.Now;
            member.Limlits = "";
            Clubs.Club_Join(member);
            IFCache.Remove(IFCache.KeyWords.ClubKey(club.ClubID));
            IFCache.Remove(IFCache.KeyWords.ClubMembers(club.ClubID, ClubMemberType.All));
            Done("您已加入这个圈子。");
        }
        else
        {
            Clubs.Apply(club.ClubID, User.Identity.Name, tbDesc.Text.Trim());
            Done("申请已发送，请等待圈主审核。");
        }
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h3>加入圈子 <asp:Literal ID="ltlName" runat="server" /></h3>
    <div class="msg"><asp:Literal ID="ltlMsg" runat="server" /></div>
    <asp:PlaceHolder ID="phForm" runat="server">
        <asp:PlaceHolder ID="phApply" runat="server" Visible="false">
            <p>这个圈子需要圈主审核，请写下申请理由：</p>
            <p><asp:TextBox ID="tbDesc" runat="server" TextMode="MultiLine" Rows="3" Columns="40" /></p>
        </asp:PlaceHolder>
        <p><asp:Button ID="btnJoin" runat="server" Text="加入" OnClick="btnJoin_Click" /></p>
    </asp:PlaceHolder>
</asp:Content>
