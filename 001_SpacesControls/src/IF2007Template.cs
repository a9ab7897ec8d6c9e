/*
 * Builds the page skin for a personal space belonging to UserConfig's account. InitializeSkin sets
 * the theme stylesheet, custom styles and encoded title, and ends the response if the skin lacks a
 * PageFoot. InitThemeSkin sets admin status, emits management assets for an owner who is editing,
 * and picks rows and a layout from the owner's layout or the named system theme. CheckPermission
 * then decides visibility: a refused visitor gets Powerless's single nopermission module, and
 * otherwise InitLayoutRow renders the rows into phColumns, adding an adpart cell outside edit mode
 * when the license type allows it.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System;
using System.Text;
using System.Collections.Generic;

namespace Spaces.Controls
{
    public class IF2007Template : MasterPageBase
    {
        /// <summary>
        /// Looked up in InitThemeSkin before either InitLayoutRow or Powerless runs, and both
        /// append to it without a null check.
        /// </summary>
        PlaceHolder phColumns;

        bool editMode = false;
        string layout = null;

        Literal ManageHelp;
        Literal ManageCss;
        /// <summary>
        /// Set in InitThemeSkin before CheckPermission, which lets an administrator see a space
        /// under any permission setting.
        /// </summary>
        public bool IsAdministrator;
        /// <summary>
        /// The cookie name is "dorsania_" followed by the space's account. It is null when the
        /// cookie is absent.
        /// </summary>
        public HttpCookie limitsCookie;
        public SpacesContext blogContext;
        Literal PageTitle;
        Literal ManageJs;

        protected override void InitializeSkin(Control skin)
        {
            blogContext = SpacesContext.Current;
            ManageHelp = skin.FindControl("ManageHelp") as Literal;

            if (null != ManageHelp)
            {
                // Fallback when the owner has no saved layout. Otherwise the layout's Theme names
                // the color.css folder.
                string theme = "pink";
                if (null != this.UserConfig.Layout)
                    theme = this.UserConfig.Layout.Theme;
                ManageHelp.Text = string.Format("<link rel=\"stylesheet\" href=\"{0}/Style/{1}/color.css\" id=\"theme\" title=\"{1}\" type=\"text/css\">", Globals.GetSkinPath(), theme);
            }
            Literal tweakUIStyle = skin.FindControl("TweakUIStyle") as Literal;
            if (tweakUIStyle != null && null != this.UserConfig.Layout && null != this.UserConfig.Layout.Style && this.UserConfig.Layout.Style != string.Empty)
            {
                // The "</" to "<\/" rewrite stops "</style>" in user CSS from closing the element.
                // Null or empty styles write nothing.
                tweakUIStyle.Text = string.Format("<style><!--\n{0}\n--></style>", this.UserConfig.Layout.Style.Replace("</", "<\\/"));
            }
            PageTitle = skin.FindControl("PageTitle") as Literal;
            if (null != PageTitle)
            {
                PageTitle.Text = HttpUtility.HtmlEncode(this.UserConfig.Title);
            }

            // When the control found under PageFoot is not a PageFoot, the message is written and
            // Response.End stops the request, so InitThemeSkin never runs.
            if (!(skin.FindControl("PageFoot") is PageFoot))
            {
                blogContext.Context.Response.Write("当前版本不能删除页角！");
                blogContext.Context.Response.End();
            }
            InitThemeSkin(skin);
        }

        public string LayoutName
        {
            get { return this.layout; }
        }

        /** 确定当前用户是否具有管理权限，并配置控件，以提供用户界面变化的功能
         * 该方法是实现那些具有特定布局功能的终点所在
         * */

        void InitThemeSkin(Control skin)
        {

            if (blogContext.EditMode)
            { editMode = true; }

            limitsCookie = blogContext.Context.Request.Cookies["dorsania_" + this.UserConfig.Account];

            // A plain string == comparison, which is ordinal and case-sensitive, between the
            // signed-in name and the context's account.
            IsAdministrator = blogContext.Context.User.Identity.Name == blogContext.Account;
            ManageCss = skin.FindControl("ManageCss") as Literal;
            ManageJs = skin.FindControl("ManageJs") as Literal;

            #region 控件具体实例化

            // Only an owner in edit mode gets the move-handle CSS and the two management scripts
            // in ManageCss.
            if (IsAdministrator && editMode)
            {


                if (null != ManageCss)
                {

                    StringBuilder builder = new StringBuilder();

                    // The handle image URL is relative (../images), so it resolves against the
                    // current page's URL.
                    builder.Append("<style type=\"text/css\">\r\n" +
        ".partHeader {background-image:url(../images/handle.gif)  ;background-position:right;background-repeat: no-repeat; }\r\n" +
        ".pheader{cursor: move}" +
        "</style>");

                    builder.AppendFormat("\n<script type=\"text/javascript\" src=\"{0}/js/homeManager.js\"></script>", Globals.GetSkinPath());
                    // The second script's URL comes from GetSkinJsPath for the if2007 skin rather
                    // than a fixed file name.
                    builder.AppendFormat("\n<script type=\"text/javascript\" src=\"{0}\"></script>", Globals.GetSkinJsPath("if2007"));
                    ManageCss.Text = builder.ToString();


                }
            }
            #endregion


            List<ThemeRow> themeRows;
            Theme theme;
            // 存在个性化版面
            if (null != this.UserConfig.Layout && null != this.UserConfig.Layout.Layout)
            {
                // The saved layout wins over the theme, and its rows must cover every column the
                // layout name expects.
                themeRows = this.UserConfig.Layout.Rows;
                layout = this.UserConfig.Layout.Layout.Trim();


                if (IsAdministrator && editMode)
                {

                    if (this.Request.QueryString["owner"] != null && this.Request.QueryString["owner"] == "2")
                    {
                    }
                }
            }
            else
            {
                // 不存在个性化版面使用系统原始版面
                theme = Globals.GetThemes().FindSpacesTheme(this.UserConfig.Theme);
                // The system theme named by UserConfig.Theme supplies rows and layout, and the
                // result is dereferenced without a null check.
                themeRows = theme.Rows;
                layout = theme.Layout.Trim();
            }


            phColumns = skin.FindControl("phColumns") as PlaceHolder;

            // Runs after rows and phColumns are known but before any module is created, so a
            // refused visitor gets only the nopermission column.
            bool hasPermission = this.CheckPermission();
            if (!hasPermission)
            {
                this.Powerless();
                return;
            }

            #region 初始化布局模块
            this.InitLayoutRow(themeRows);
            #endregion
        }

        /// <summary>
        /// Checks in order: a public space or an administrator is allowed; an anonymous visitor is
        /// refused; a non-empty NeedPermission query value is refused; the visitor's own account is
        /// allowed; Onlyself refuses; Friend allows only friends; any other setting allows.
        /// Example: a signed-in non-friend on a Friend space, with no NeedPermission value, reaches
        /// IsFriend and is refused.
        /// </summary>
        private bool CheckPermission()
        {
            if (this.UserConfig.SpaceVisitPermission == SpaceVisitPermission.All || this.IsAdministrator)// 空间主人可查看任何权限的空间
            {
                return true;
            }

            // 如果未登录,可以看“全部”的空间
            if (!SpacesContext.Current.IsAuthenticated)
            {
                return false;
            }
            // 判断是否是登陆后跳转过来的用户
            // 从login.aspx跳转回来的连接里会带上以下参数
            if (!string.IsNullOrEmpty(SpacesContext.Current.Context.Request.QueryString["NeedPermission"]))
            {
                return false;
            }

            string visitorAccount = SpacesContext.Current.Context.User.Identity.Name;
            //自己"空间” 可以访问到
            if (visitorAccount == this.UserConfig.Account)
            {
                return true;
            }
            // 仅自己
            else if (this.UserConfig.SpaceVisitPermission == SpaceVisitPermission.Onlyself)
            {
                return false;
            }
            // 仅好友
            else if (this.UserConfig.SpaceVisitPermission == SpaceVisitPermission.Friend)
            {

                // The space's account goes first and the visitor second.
                bool isFriend = Friends.IsFriend(this.UserConfig.Account, visitorAccount);
                if (!isFriend)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Overrides the chosen layout with one column whose single row holds one nopermission
        /// cell, rendered through InitLayoutRow. Outside edit mode that call can also add the
        /// adpart cell to this row.
        /// </summary>
        void Powerless()
        {
            layout = "onecol";
            List<ThemeRow> themeRows;
            ThemeRow themeRow = new ThemeRow();
            themeRow.Add(new ThemeCell("nopermission"));

            themeRows = new List<ThemeRow>();
            themeRows.Add(themeRow);
            InitLayoutRow(themeRows);
        }


        /// <summary>
        /// An adpart cell is loaded straight into the column, with no wrapping div and no id. Every
        /// other cell gets a div with class module and the lower-cased module name as id, filled by
        /// Modules.LoadModule, and each div is added to the column in cell order.
        /// </summary>
        private void InitMsnLayoutRow(HtmlGenericControl col, ThemeRow themeRow)
        {
            HtmlGenericControl control;
            for (int i = 0; i < themeRow.Cells.Count; i++)
            {
                if (themeRow.Cells[i].ModuleName == "adpart")
                {
                    Modules.LoadModule(col, "adpart");
                    continue;
                }

                control = new HtmlGenericControl("div");
                control.Attributes.Add("class", "module");
                control.Attributes.Add("id", themeRow.Cells[i].ModuleName.ToLower());
                Modules.LoadModule(control, themeRow.Cells[i].ModuleName);
                col.Controls.Add(control);
            }
        }

        /// <summary>
        /// Maps a module name to a width class. Blog, album, playpicture and musicbox, in any case,
        /// and any name containing a colon give FullRegionWidth; others give Normal. For example,
        /// "Album" gives FullRegionWidth and "calendar" gives Normal. A null name throws at
        /// ToLower.
        /// </summary>
        private string GetCssClassName(string p)
        {
            string className = string.Empty;
            switch (p.ToLower())
            {
                case "musicbox":
                case "playpicture":
                case "album":
                case "blog":
                    className = "FullRegionWidth";
                    return className;
                default:
                    break;
            }
            if (p.IndexOf(':') != -1)
            {
                className = "FullRegionWidth";
                return className;
            }

            className = "Normal";

            return className;
        }

        /// <summary>
        /// Column n gets row tr[n-1]. So onecol needs tr[0], the two-column layouts tr[0] and
        /// tr[1], and the three-column layouts tr[0] to tr[2]; fewer rows throw
        /// ArgumentOutOfRangeException. An unknown layout name adds no columns. The three-column
        /// widths total 99% (23+53+23, 23+38+38) and symmetrictwocol totals 98%.
        /// </summary>
        void InitLayoutRow(List<ThemeRow> tr)
        {
            if (!editMode)
            {
                // Outside edit mode, a LicenseType below 1 appends an adpart cell to the end of
                // the first row, so it renders after that column's other modules.
                if (Config.GetConfig().LicenseType < 1)
                    tr[0].Add(new ThemeCell("adpart", ""));
            }

            switch (layout.ToLower())
            {
                // 一栏 : 100%宽度
                case "onecol":
                    HtmlGenericControl column1 = new HtmlGenericControl("div");
                    column1.Attributes.Add("class", "column");
                    column1.Attributes.Add("id", "column_1");
                    column1.Attributes.Add("style", "width:100%;");
                    phColumns.Controls.Add(column1);
                    this.InitMsnLayoutRow(column1, tr[0]);

                    break;

                // 两栏：50%宽度 50%宽度
                case "symmetrictwocol":
                    column1 = new HtmlGenericControl("div");
                    column1.Attributes.Add("class", "column");
                    column1.Attributes.Add("id", "column_1");
                    column1.Attributes.Add("style", "width:49%;");
                    phColumns.Controls.Add(column1);
                    this.InitMsnLayoutRow(column1, tr[0]);

                    HtmlGenericControl column2 = new HtmlGenericControl("div");
                    column2.Attributes.Add("class", "column");
                    column2.Attributes.Add("id", "column_2");
                    column2.Attributes.Add("style", "width:49%;");
                    phColumns.Controls.Add(column2);
                    this.InitMsnLayoutRow(column2, tr[1]);
                    break;

                // 三栏:  25%宽度  50%宽度  25%宽度
                case "classicthreecol":
                    column1 = new HtmlGenericControl("div");
                    column1.Attributes.Add("class", "column");
                    column1.Attributes.Add("id", "column_1");
                    column1.Attributes.Add("style", "width:23%;");
                    phColumns.Controls.Add(column1);
                    this.InitMsnLayoutRow(column1, tr[0]);

                    column2 = new HtmlGenericControl("div");
                    column2.Attributes.Add("id", "column_2");
                    column2.Attributes.Add("class", "column");
                    column2.Attributes.Add("style", "width:53%;");
                    phColumns.Controls.Add(column2);
                    this.InitMsnLayoutRow(column2, tr[1]);

                    HtmlGenericControl column3 = new HtmlGenericControl("div");
                    column3.Attributes.Add("id", "column_3");
                    column3.Attributes.Add("class", "column");
                    column3.Attributes.Add("style", "width:23%;");
                    phColumns.Controls.Add(column3);
                    this.InitMsnLayoutRow(column3, tr[2]);

                    break;

                // 两栏: 25%宽度  75%宽度
                case "classictwocol":

                    column1 = new HtmlGenericControl("div");
                    column1.Attributes.Add("class", "column");
                    column1.Attributes.Add("id", "column_1");
                    column1.Attributes.Add("style", "width:25%;");
                    phColumns.Controls.Add(column1);
                    this.InitMsnLayoutRow(column1, tr[0]);

                    column2 = new HtmlGenericControl("div");
                    column2.Attributes.Add("class", "column");
                    column2.Attributes.Add("id", "column_2");
                    column2.Attributes.Add("style", "width:75%;");
                    phColumns.Controls.Add(column2);
                    this.InitMsnLayoutRow(column2, tr[1]);
                    break;

                // 两栏: 75%宽度  25%宽度
                case "backwardstwocol":
                    column1 = new HtmlGenericControl("div");
                    column1.Attributes.Add("class", "column");
                    column1.Attributes.Add("id", "column_1");
                    column1.Attributes.Add("style", "width:75%;");
                    phColumns.Controls.Add(column1);
                    this.InitMsnLayoutRow(column1, tr[0]);

                    column2 = new HtmlGenericControl("div");
                    column2.Attributes.Add("class", "column");
                    column2.Attributes.Add("id", "column_2");
                    column2.Attributes.Add("style", "width:25%;");
                    phColumns.Controls.Add(column2);
                    this.InitMsnLayoutRow(column2, tr[1]);
                    break;

                // 三栏:  25%宽度  38%宽度  38%宽度
                case "rightheavythreecol":

                    column1 = new HtmlGenericControl("div");
                    column1.Attributes.Add("class", "column");
                    column1.Attributes.Add("id", "column_1");
                    column1.Attributes.Add("style", "width:23%;");
                    column1.EnableViewState = false;
                    phColumns.Controls.Add(column1);
                    this.InitMsnLayoutRow(column1, tr[0]);

                    column2 = new HtmlGenericControl("div");
                    column2.Attributes.Add("class", "column");
                    column2.Attributes.Add("id", "column_2");
                    column2.Attributes.Add("style", "width:38%;");
                    phColumns.Controls.Add(column2);
                    this.InitMsnLayoutRow(column2, tr[1]);

                    column3 = new HtmlGenericControl("div");
                    column3.Attributes.Add("class", "column");
                    column3.Attributes.Add("id", "column_3");
                    column3.Attributes.Add("style", "width:38%;");
                    phColumns.Controls.Add(column3);
                    this.InitMsnLayoutRow(column3, tr[2]);

                    break;
            }

            // Uses the same edit-mode condition as the append above and runs after all columns are
            // built.
            if (!editMode)
            {
                tr[0].Remove("adpart");
            }
        }
    }
}
