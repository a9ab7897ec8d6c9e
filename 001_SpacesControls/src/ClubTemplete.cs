/*
 * Builds the page skin for a club space. InitializeSkin fills the theme stylesheet link, the
 * club's custom style block and the HTML-encoded title from the current club, works out whether
 * the signed-in user owns the club, then calls InitThemeSkin. InitThemeSkin reads the edit-mode
 * flag and the per-club cookie, and adds management styling and scripts only for an owner who is
 * editing. It then takes the rows and layout name from the club's own layout, or else from the
 * shared theme. InitLayoutRow turns the layout name into column divs inside phColumns and fills
 * each column with module controls through InitMsnLayoutRow.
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
    public class ClubTemplete : MasterPageBase
    {
        /// <summary>
        /// Receives the column divs. It is looked up in InitThemeSkin just before InitLayoutRow,
        /// which appends to it without a null check, so the skin must contain a PlaceHolder with
        /// this ID.
        /// </summary>
        PlaceHolder phColumns;

        /// <summary>
        /// Copied from the context's edit mode in InitThemeSkin. Together with IsAdministrator it
        /// gates the management assets, and InitLayoutRow checks it before removing the adpart
        /// cell.
        /// </summary>
        bool editMode = false;
        /// <summary>
        /// Trimmed layout name, with its case kept. InitLayoutRow compares the lower-cased form
        /// against the known layout names.
        /// </summary>
        string layout = null;

        Literal ManageHelp;
        Literal ManageCss;
        /// <summary>
        /// Assigned only when the context has a ClubInfo, so it stays false when there is no club.
        /// </summary>
        public bool IsAdministrator;
        /// <summary>
        /// Holds the request cookie named after the club's application type and ID, or null when
        /// the browser did not send it.
        /// </summary>
        public HttpCookie limitsCookie;
        public SpacesContext blogContext;
        Literal PageTitle;
        Literal ManageJs;

        protected override void InitializeSkin(Control skin)
        {
            // Kept in a field so InitThemeSkin reads edit mode, cookies and the user from the same
            // context.
            blogContext = SpacesContext.Current;
            ManageHelp = skin.FindControl("ManageHelp") as Literal;
            // club.Layout and club.Name are read below without a null check, so a current club
            // must exist by this point.
            Spaces.Club.ClubInfo club = SpacesContext.Current.ClubInfo;
            if (null != ManageHelp)
            {
                // Fallback when the club has no custom layout. Otherwise the layout's Theme is
                // used as is, so theme "blue" gives href {club skin path}/Style/blue/color.css
                // with title "blue".
                string theme = "green";
                if (null != club.Layout)
                    theme = club.Layout.Theme;
                ManageHelp.Text = string.Format("<link rel=\"stylesheet\" href=\"{0}/Style/{1}/color.css\" id=\"theme\" title=\"{1}\" type=\"text/css\">", Globals.GetClubSkinPath(), theme);
            }
            Literal tweakUIStyle = skin.FindControl("TweakUIStyle") as Literal;
            if (tweakUIStyle != null && null != club.Layout && !string.IsNullOrEmpty(club.Layout.Style))
            {
                // Rewriting "</" as "<\/" means user CSS containing "</style>" cannot close the
                // element early. A null or empty Style writes nothing.
                tweakUIStyle.Text = string.Format("<style>{0}</style>", club.Layout.Style.Replace("</", "<\\/"));
            }

            PageTitle = skin.FindControl("PageTitle") as Literal;
            if (null != PageTitle)
            {
                // The club name is encoded because the Literal writes its text into the page as
                // raw markup.
                PageTitle.Text = HttpUtility.HtmlEncode(club.Name);
            }


            if (null != blogContext.ClubInfo)
            {
                // Must run before InitThemeSkin, which relies on IsAdministrator to decide whether
                // management assets are emitted.
                IsAdministrator = blogContext.ClubInfo.IsOwner(blogContext.Context.User.Identity.Name);
            }
            InitThemeSkin(skin);
        }
        /// <summary>
        /// Null until InitializeSkin has run InitThemeSkin.
        /// </summary>
        public string LayoutName
        {
            get { return this.layout; }
        }

        void InitThemeSkin(Control skin)
        {
            Spaces.Club.ClubInfo club = SpacesContext.Current.ClubInfo;

            if (blogContext.EditMode)
            { editMode = true; }

            // Putting the application type and club ID in the name gives each club its own cookie.
            string cookieName = string.Format("cookies_{0}_{1}", club.ApplicationType, club.ClubID);
            limitsCookie = blogContext.Context.Request.Cookies[cookieName];
            ManageCss = skin.FindControl("ManageCss") as Literal;
            ManageJs = skin.FindControl("ManageJs") as Literal;
            #region 控件具体实例化
            // Only an owner in edit mode gets the move-handle CSS and the homeManager and
            // ThemeData scripts. Everyone else leaves ManageCss untouched.
            if (IsAdministrator && editMode)
            {


                if (null != ManageCss)
                {
                    StringBuilder builder = new StringBuilder();

                    // The handle image URL starts from ApplicationPath, so it resolves from the
                    // application root whatever the page's URL.
                    builder.Append("<style type=\"text/css\">.partHeader {background-image:url(" + Globals.ApplicationPath + "/images/handle.gif)  ;background-position:right;background-repeat: no-repeat; }.pheader{cursor: move}</style>");

                    builder.AppendFormat("\n<script type=\"text/javascript\" src=\"{0}/js/homeManager.js\"></script>", Globals.GetClubSkinPath());
                    builder.AppendFormat("\n<script type=\"text/javascript\" src=\"{0}/js/ThemeData.js\"></script>", Globals.GetClubSkinPath());

                    ManageCss.Text = builder.ToString();
                }
            }
            #endregion


            List<ThemeRow> themeRows;
            // 存在个性化版面
            if (null != club.Layout && null != club.Layout.Layout)
            {
                // The club's own rows and layout name are used together, so the rows must cover
                // every column that layout name expects.
                themeRows = club.Layout.Rows;
                layout = club.Layout.Layout.Trim();


                if (IsAdministrator && editMode)
                {

                    if (this.Request.QueryString["owner"] != null && this.Request.QueryString["owner"] == "2")
                    {
                    }
                }
            }
            else
            {
                // 不存在个性化版面使用主题的布局方式
                Theme theme = Globals.GetThemes()[club.ApplicationType, club.Theme];
                // The theme is looked up by application type and the club's theme name, and the
                // result is dereferenced without a null check.
                themeRows = theme.Rows;
                layout = theme.Layout.Trim();
            }
            // Looked up after rows and layout are chosen and right before InitLayoutRow appends to
            // it.
            phColumns = skin.FindControl("phColumns") as PlaceHolder;

            #region 初始化布局模块
            this.InitLayoutRow(themeRows);
            #endregion
        }

        /// <summary>
        /// Adds one div with class module per cell, in cell order, using the lower-cased module
        /// name as its id. Cells for which GetControlByName returns null are skipped, so a row with
        /// no resolvable modules leaves the column empty.
        /// </summary>
        private void InitMsnLayoutRow(HtmlGenericControl col, ThemeRow themeRow)
        {
            HtmlGenericControl control;

            for (int i = 0; i < themeRow.Cells.Count; i++)
            {
                // 俱乐部模块
                Control clubModule = Modules.GetControlByName(themeRow.Cells[i].ModuleName);
                if (clubModule != null)
                {
                    control = new HtmlGenericControl("div");
                    control.Attributes.Add("class", "module");
                    control.Attributes.Add("id", themeRow.Cells[i].ModuleName.ToLower());
                    control.Controls.Add(clubModule);
                    col.Controls.Add(control);
                }
            }

        }

        /// <summary>
        /// Maps a module name to a width class. Blog, album, playpicture and musicbox, in any case,
        /// and any name containing a colon give FullRegionWidth; everything else gives Normal. For
        /// example, "Blog" and "x:clock" give FullRegionWidth and "calendar" gives Normal. A null
        /// name throws at ToLower.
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
        /// Column n gets row tr[n-1]. So onecol reads tr[0], the two-column layouts tr[0] and
        /// tr[1], and the three-column layouts tr[0] to tr[2]; fewer rows throw
        /// ArgumentOutOfRangeException. An unknown name adds no columns. Inline widths total 99%
        /// for the three-column layouts (23+53+23, 23+38+38) and 98% for symmetrictwocol.
        /// </summary>
        void InitLayoutRow(List<ThemeRow> tr)
        {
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

            if (!editMode)
            {
                // Runs only outside edit mode, on the first row only, after every column has been
                // filled.
                tr[0].Remove("adpart");
            }
        }
    }
}
