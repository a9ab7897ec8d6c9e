<%@ Page Language="C#" Inherits="Spaces.Controls.AdminPage" %>
<%@ Import Namespace="Spaces" %>
<%@ Import Namespace="Spaces.Club" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%-- Club control panel (ClubHead's lnkClubControlPanel, ?clubID=): the owner edits the club and accepts or
     refuses applications, and starts activities. Without a club: the user's clubs and a form to create one (Clubs.CreateClub). --%>
<script runat="server">
    private ClubInfo club;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        int clubID = SpacesContext.GetIntFromQueryString(Context, "clubID");
        if (clubID > 0)
        {
            club = Clubs.GetClubInfo(clubID);
            if (club == null || !(club.IsOwner(Account) || (club.GetClubPermissionByAccount(Account) ?? new ClubPermission()).Administer))
            {
                Message = "您不是这个圈子的管理员。";
                phForm.Visible = false;
                return;
            }
            phMine.Visible = btnCreate.Visible = false;
            phActivity.Visible = true;
            lnkClub.NavigateUrl = Globals.GetSiteUrls().ClubHome(club.ClubID);
            lnkClub.Text = HttpUtility.HtmlEncode(club.Name);
            if (!IsPostBack)
            {
                tbName.Text = club.Name;
                tbCatchword.Text = club.Catchword;
                tbDesc.Text = club.Description;
                chkVerify.Checked = club.VerifyType != ClubVerifyType.Public;
            }
            BindApplys();
        }
        else
        {
            phClub.Visible = btnSave.Visible = false;
            rptMine.DataSource = Clubs.GetClubsByJoined(Account);
            rptMine.DataBind();
        }
    }

    private void BindApplys()
    {
        rptApplys.DataSource = Clubs.GetApplys(club.ClubID).FindAll(a => a.JoinMode == JoinMode.Apply && a.Status == ClubApplyStatus.Applying);
        rptApplys.DataBind();
    }

    private void Fill(ClubInfo info)
    {
        info.Name = tbName.Text.Trim();
        info.Catchword = tbCatchword.Text.Trim();
        info.Description = tbDesc.Text.Trim();
        info.VerifyType = chkVerify.Checked ? ClubVerifyType.NoSet : ClubVerifyType.Public;
    }

    protected void btnCreate_Click(object sender, EventArgs e)
    {
        if (tbName.Text.Trim().Length == 0)
        {
            Message = "请填写圈子名称。";
            return;
        }
        ClubInfo info = new ClubInfo();
        Fill(info);
        info.Tags = new List<string>();
        info.Owner = info.Creator = Account;
        info.Created = DateTime.Now;
        Response.Redirect(Globals.GetSiteUrls().ClubHome(Clubs.CreateClub(info)));
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (tbName.Text.Trim().Length == 0)
        {
            Message = "请填写圈子名称。";
            return;
        }
        Fill(club);
        Clubs.Update(club);
        Message = "已保存。";
    }

    protected void btnActivity_Click(object sender, EventArgs e)
    {
        DateTime time;
        if (tbActTitle.Text.Trim().Length == 0 || !DateTime.TryParse(tbActTime.Text, out time))
        {
            Message = "请填写活动名称和时间。";
            return;
        }
        Activity a = new Activity();
        a.ClubID = club.ClubID;
        a.Account = Account;
        a.Title = tbActTitle.Text.Trim();
        a.Location = tbActLocation.Text.Trim();
        a.ActionTime = time;
        a.ApplyTime = DateTime.Now;
        a.Contact = tbActContact.Text.Trim();
        a.Charge = tbActCharge.Text.Trim();
        a.Content = tbActContent.Text;
        SpacesDataProvider.Instance().Club_Activtiy_Create(a);
        Response.Redirect(Globals.GetSiteUrls().ClubPlay(club.ClubID));
    }

    protected void rptApplys_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        string account = (string)e.CommandArgument;
        if (e.CommandName == "accept")
        {
            ClubMember member = new ClubMember();
            member.Account = account;
            member.ClubID = club.ClubID;
            member.MemberType = ClubMemberType.Member;
            member.Active = 1;
            member.AddDated = DateTime.Now;
            member.Limlits = "";
            Clubs.Club_Join(member);
            IFCache.Remove(IFCache.KeyWords.ClubKey(club.ClubID));
            IFCache.Remove(IFCache.KeyWords.ClubMembers(club.ClubID, ClubMemberType.All));
        }
        Clubs.DeleteApply(club.ClubID, account);
        BindApplys();
    }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <asp:PlaceHolder ID="phForm" runat="server">
    <asp:PlaceHolder ID="phMine" runat="server">
        <h2>我的圈子</h2>
        <ul><asp:Repeater ID="rptMine" runat="server">
            <ItemTemplate><li><a href="<%# Globals.GetSiteUrls().ClubHome((int)Eval("ClubID")) %>"><%# HttpUtility.HtmlEncode((string)Eval("Name")) %></a>
                <%# (ClubMemberType)Eval("MemberType") == ClubMemberType.Owner ? "<a href=\"club_main.aspx?clubID=" + Eval("ClubID") + "\">管理</a>" : "" %></li></ItemTemplate>
        </asp:Repeater></ul>
        <h2>创建圈子</h2>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="phClub" runat="server"><h2>圈子管理：<asp:HyperLink ID="lnkClub" runat="server" /></h2></asp:PlaceHolder>
    <p>名称：<asp:TextBox ID="tbName" runat="server" MaxLength="100" Columns="40" /></p>
    <p>口号：<asp:TextBox ID="tbCatchword" runat="server" MaxLength="200" Columns="60" /></p>
    <p>简介：<asp:TextBox ID="tbDesc" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></p>
    <p><asp:CheckBox ID="chkVerify" runat="server" Text="加入需要审核" /></p>
    <p><asp:Button ID="btnCreate" runat="server" Text="创建" OnClick="btnCreate_Click" />
       <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" /></p>
    <asp:Repeater ID="rptApplys" runat="server" OnItemCommand="rptApplys_ItemCommand">
        <HeaderTemplate><h3>加入申请</h3><ul></HeaderTemplate>
        <ItemTemplate><li><%# HttpUtility.HtmlEncode((string)Eval("NickName")) %> (<%# Eval("Account") %>)：<%# HttpUtility.HtmlEncode((string)Eval("Description")) %>
            <asp:LinkButton ID="lbtnAccept" runat="server" CommandName="accept" CommandArgument='<%# Eval("Account") %>' Text="同意" />
            <asp:LinkButton ID="lbtnRefuse" runat="server" CommandName="refuse" CommandArgument='<%# Eval("Account") %>' Text="拒绝" /></li></ItemTemplate>
        <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
    <asp:PlaceHolder ID="phActivity" runat="server" Visible="false">
        <h3>发起活动</h3>
        <p>名称：<asp:TextBox ID="tbActTitle" runat="server" MaxLength="200" Columns="40" /></p>
        <p>地点：<asp:TextBox ID="tbActLocation" runat="server" MaxLength="200" Columns="40" /></p>
        <p>时间：<asp:TextBox ID="tbActTime" runat="server" Columns="20" /> 如 2026-05-01 09:00</p>
        <p>联系：<asp:TextBox ID="tbActContact" runat="server" MaxLength="200" Columns="40" /></p>
        <p>费用：<asp:TextBox ID="tbActCharge" runat="server" MaxLength="100" Columns="20" /></p>
        <p><asp:TextBox ID="tbActContent" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></p>
        <p><asp:Button ID="btnActivity" runat="server" Text="发起" OnClick="btnActivity_Click" /></p>
    </asp:PlaceHolder>
    </asp:PlaceHolder>
</asp:Content>
