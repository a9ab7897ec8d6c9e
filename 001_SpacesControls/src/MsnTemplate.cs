/*
 * Builds the master page for a user's space. InitializeSkin fills the theme stylesheet, custom
 * style and title literals, stops the response if the skin has no PageFoot, then calls
 * InitMsnSkin. That method sets the shared editMode, IsAdministrator and layout fields, picks the
 * rows from the user's layout or the theme, finds the three table cells and checks visit
 * permission. InitLayoutRow then hides or sizes the cells by layout name and fills each with one
 * row's modules, or shows a single no-permission module when access is refused.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Spaces;
using System.Collections.Generic;
using Wellalix.WebUI;
using Wellalix.Security;

namespace Spaces.Controls
{
    public class MsnTemplate : MasterPageBase
    {


        //主框模板的三个列
        private HtmlTableCell SupplementalW;
        /// <summary>
        /// The three columns of the frame, found by ID in InitMsnSkin; each is null if the skin
        /// lacks it, and InitLayoutRow decides which are hidden and which row each one gets.
        /// </summary>
        private HtmlTableCell MainFocus;
        private HtmlTableCell SupplementalE;

        /// <summary>
        /// True when the context reports edit mode or the account is testmsn; it enables the
        /// management assets and keeps the advertisement cell out of the first row.
        /// </summary>
        private bool editMode;//是否属于编辑模式
        /// <summary>
        /// Trimmed layout name from the user layout or the theme, replaced by onecol when
        /// permission is refused; InitLayoutRow matches it case-insensitively.
        /// </summary>
        private string layout; //存放当前空间的布局信息        

        //主题表格和列的布局存放点
        Literal ThemeCss;
        Literal ManageCss, ManageJs;

        /// <summary>
        /// 是否属于访问者的所属用户
        /// </summary>
        public bool IsAdministrator;

        /// <summary>
        /// 认证cookie
        /// </summary>
        public HttpCookie limitsCookie;

        public SpacesContext blogContext;
        Literal PageTitle;
        /// <summary>
        /// Each literal is optional and skipped when not found, but a missing PageFoot ends the
        /// response before any module is loaded.
        /// </summary>
        protected override void InitializeSkin(Control skin)
        {
            blogContext = SpacesContext.Current;
           
            ThemeCss = skin.FindControl("ThemeCss") as Literal;
            if (ThemeCss != null)
            {
                // Without a stored layout ThemeHelp.SetMsnTheme is called first, because the
                // statement after this block reads UserConfig.Layout.Theme.
                if (this.UserConfig.Layout == null)
                {
                    ThemeHelp.SetMsnTheme(this.UserConfig);
                }
                //将当前主题的CSS代码填充进去
                ThemeCss.Text = string.Format(@"<link rel=""stylesheet"" href=""{0}"" id=""theme"" title=""{1}"" type=""text/css"">", Globals.GetStylePath("msn", this.UserConfig.Layout.Theme), this.UserConfig.Layout.Theme);
            }

            //风格
            Literal TweakUIStyle = skin.FindControl("TweakUIStyle") as Literal;
            // Custom CSS goes in only when non-empty; every </ becomes <\/ so the text cannot
            // close the style element early, e.g. </style> is written as <\/style>.
            if (TweakUIStyle != null && this.UserConfig.Layout != null && this.UserConfig.Layout.Style != null && this.UserConfig.Layout.Style != string.Empty)
            {
                TweakUIStyle.Text = string.Format("<style><!--\n{0}\n--></style>",
                this.UserConfig.Layout.Style.Replace("</", "<\\/"));
            }
            PageTitle = skin.FindControl("PageTitle") as Literal;
            if (PageTitle != null)
            {
                PageTitle.Text = HttpUtility.HtmlEncode(UserConfig.Title);
            }
            // The page foot is required: a skin without a PageFoot control named PageFoot gets
            // only a message and an ended response.
            if (!(skin.FindControl("PageFoot") is PageFoot))
            {
                blogContext.Context.Response.Write("当前版本不能删除页角！");
                blogContext.Context.Response.End();
            }
            InitMsnSkin(skin);
        }

        /// <summary>
        /// Empty until InitMsnSkin has run.
        /// </summary>
        public string LayoutName
        {
            get { return layout; }

        }


        /// <summary>
        /// 完整加载MSN主框架
        /// </summary>
        private void InitMsnSkin(Control skin)
        {
            //如果存在编辑状态标识
            if (blogContext.EditMode)
                editMode = true;           
            //获取访问当前空间是否存在认证cookie
            limitsCookie = blogContext.Context.Request.Cookies["dorsania_" + this.UserConfig.Account];
            //验证当前访问者是否属于该空间的管理员
            IsAdministrator = this.Page.User.Identity.Name == blogContext.Account;           
            ManageCss = skin.FindControl("ManageCss") as Literal;
            ManageJs = skin.FindControl("ManageJs") as Literal;
            // The testmsn account is treated as an administrator in edit mode for every visitor,
            // signed in or not.
            if (this.UserConfig.Account == "testmsn")
            {
                IsAdministrator = true;
                editMode = true;
            }
            // The management stylesheet and script are emitted only for an administrator in edit
            // mode; the script enables the element with ID dirty once the window loads.
            if (IsAdministrator) //如果访问者是空间的管理员
            {
                //加载管理样式           
                if (editMode)
                {
                    if (ManageCss != null)
                        ManageCss.Text = string.Format(@"<link rel=""stylesheet"" type=""text/css"" href=""{0}/include/partsettings.css"">", Globals.ApplicationPath);
                    if (ManageJs != null)
                        ManageJs.Text = "  <script type='text/javascript'>\r\n  window.onload=pageInit;\r\n  function pageInit()\r\n  {\r\n  try{\r\n  var m=document.getElementById('dirty');\r\n  if(m)\r\n   {\r\n   m.disabled=false;\r\n   }\r\n  }\r\n  catch(err){\r\n   alert(err.message);\r\n  }\r\n  }\r\n  </script> ";
                }
            }
            List<ThemeRow> tr;
            // The stored layout is used only when it also has a layout name; otherwise the theme's
            // rows and layout name apply.
            if (this.UserConfig.Layout != null && this.UserConfig.Layout.Layout != null)
            {
                tr = this.UserConfig.Layout.Rows;
                layout = this.UserConfig.Layout.Layout.Trim();
                //如果当前为编辑状态且预览为所有者
                if (IsAdministrator && editMode && this.Request.QueryString["owner"] != null)
                {
                    if (this.Request.QueryString["owner"] == "2")
                    {
                        tr = ((UserLayout)this.UserConfig.Layout.Clone()).Rows;
                        ThemeCell cell = new ThemeCell();
                        cell.ModuleName = "twealui";
                        tr[0].Add(cell);
                    }
                }
            }
            else
            {
                //根据用户的排列方式设置当前用户主题框架,否则用初始的设置
                Theme t = Globals.GetThemes().FindSpacesTheme(this.UserConfig.Theme);
                tr = t.Rows;
                layout = t.Layout.Trim();
            }
           
            //根据布局安排加载模块
            SupplementalW = skin.FindControl("SupplementalW") as HtmlTableCell;
            MainFocus = skin.FindControl("MainFocus") as HtmlTableCell;
            SupplementalE = skin.FindControl("SupplementalE") as HtmlTableCell;

            // A refused visitor sees only the nopermission module in a one-column layout, and the
            // space's own rows are never loaded.
            bool haveP = CheckPermission();
            if (!haveP)
            {
                Powerless();
                return;
            }
            InitLayoutRow(tr);
        }
        /// <summary>
        /// 检测当前访问者是否有权限访问该空间
        /// </summary>
        private bool CheckPermission()
        {
            //如果不是开放空间且不是空间管理员才需要验证
            if (this.UserConfig.SpaceVisitPermission != SpaceVisitPermission.Public && !this.IsAdministrator)
            {
                //还需要验证是否登陆
                if (!this.blogContext.IsAuthenticated) { return false; }
                // A non-empty NeedPermission query value refuses even a signed-in visitor, before
                // the owner check below can let the owner in.
                if (!string.IsNullOrEmpty(blogContext.Context.Request.QueryString["NeedPermission"])) { return false; }
                string current = blogContext.Context.User.Identity.Name;
                //如果已登陆,则验证权限;
                //当前空间的隐私设置必须在朋友才能访问,那么需要当前登陆者必须是好友列表中的好友才能查看
                if (current == this.UserConfig.Account)
                {
                    return true;
                }
                // From here on the visitor is signed in and not the owner: Private refuses
                // everyone, Friend requires Friends.IsFriend(account, current), so a signed-in
                // non-friend of a Friend space gets false.
                if (this.UserConfig.SpaceVisitPermission == SpaceVisitPermission.Private)
                {
                    return false;
                }
                if (this.UserConfig.SpaceVisitPermission == SpaceVisitPermission.Friend)
                {
                    bool isF = Friends.IsFriend(this.UserConfig.Account, current);
                    if (!isF)
                    {
                        return false;
                    }
                }
            }
            // Reached for public spaces, administrators, friends of Friend spaces and any visit
            // setting other than Private or Friend.
            return true;
        }
        /// <summary>
        /// Replaces the layout with onecol and a single row holding one nopermission cell, then
        /// runs the normal row loading on it.
        /// </summary>
        private void Powerless()
        {
            layout = "onecol";
            ThemeRow tr = new ThemeRow();
            tr.Add(new ThemeCell("nopermission"));
            List<ThemeRow> li = new List<ThemeRow>();
            li.Add(tr);
            InitLayoutRow(li);
        }
        /// <summary>
        /// 对一行进行初始化操作
        /// </summary>
        /// <param name="col"></param>
        /// <param name="themeRow"></param>
        private void InitMsnLayoutRow(HtmlTableCell col, ThemeRow themeRow)
        {
            // Cells are added to the column in row order; adpart is loaded straight into the
            // column, every other module into a new HtmlPart whose ID is the module name and whose
            // CSS class comes from GetCssClassName.
            for (int j = 0; j < themeRow.Cells.Count; j++)
            {
                ThemeCell cell = themeRow.Cells[j];

                if (cell.ModuleName == "adpart")
                {
                    Modules.LoadModule(col, "adpart");                  
                }
                else
                {
                    HtmlPart hp = new HtmlPart();
                    hp.ID = cell.ModuleName;
                    hp.MultiInstance = false;
                    hp.CssClass = GetCssClassName(hp.ID);
                    Modules.LoadModule(hp, cell.ModuleName);                   
                    col.Controls.Add(hp);
                }
            }
        }

        /// <summary>
        /// 根据模块名,返回这个模块的大小
        /// </summary>
        /// <param name="p">模块名称</param>
        /// <returns></returns>
        private string GetCssClassName(string p)
        {
            string className=string.Empty;
            // The name is lowercased, so Album and album match alike; album, friends, blog and any
            // name containing a colon, e.g. custom:3, get FullRegionWidth, everything else gets
            // Normal.
            switch (p.ToLower())
            {
                case "album":
                    {
                        className= "FullRegionWidth";
                        break;
                    }
                case "friends":
                    {
                        className= "FullRegionWidth";
                        break;
                    }
                case "blog":
                    {
                        className = "FullRegionWidth";
                        break;
                    }
                default:
                    {
                        if (p.IndexOf(':') != -1)
                        {
                            className= "FullRegionWidth";
                        }
                        else
                        {
                            className= "Normal";
                        }
                        break;
                    }
            }
            return className;
        }
        /// <summary>
        /// 初始化layout边界
        /// </summary>
        /// <param name="tr"></param>
        private void InitLayoutRow(List<ThemeRow> tr)
        {
            // Outside edit mode and with a LicenseType below 1, an adpart cell is appended to the
            // first row for this rendering, and Remove is called with adpart at the end; the row
            // list needs at least one row here.
            if (!editMode && Config.GetConfig().LicenseType < 1)
            {
                //载计算当前布局方式的第一行再添加广告条
                tr[0].Add(new ThemeCell("adpart",""));
            }
            // Each layout reads a fixed number of rows: onecol one, the two-column layouts two,
            // the three-column layouts three; extra rows are ignored and an unknown name fills no
            // column. The fixed widths add up to 778, e.g. 180 + 418 + 180 for classicthreecol.
            switch (layout.ToLower())
            {
                case "onecol":
                    {
                        SupplementalW.Visible = false;
                        SupplementalE.Visible = false;
                        MainFocus.Attributes.Add("width", "778");
                        MainFocus.Attributes.Add("class", "ZigZagSpanFirst");
                        InitMsnLayoutRow(MainFocus, tr[0]);
                        break;
                    }
                // The symmetric layout splits 50/50, with the first row in MainFocus and the
                // second in SupplementalE.
                case "symmetrictwocol":
                    {
                        SupplementalW.Visible = false;
                        SupplementalE.Attributes.Add("width", "50%");
                        SupplementalE.Attributes.Add("class", "TopToBottom");
                        MainFocus.Attributes.Add("width", "50%");
                        MainFocus.Attributes.Add("class", "TopToBottom");

                        //布局第一列赋值
                        InitMsnLayoutRow(MainFocus, tr[0]);
                        //第二列赋值
                        InitMsnLayoutRow(SupplementalE, tr[1]);
                        break;
                    }
                case "classicthreecol":
                    {
                        SupplementalW.Attributes.Add("OrientationPref", "NarrowPart");
                        SupplementalW.Attributes.Add("class", "TopToBottom");
                        SupplementalW.Attributes.Add("width", "180");
                        SupplementalW.Attributes.Add("nowrap", "nowrap");
                        SupplementalE.Attributes.Add("width", "180");
                        SupplementalE.Attributes.Add("OrientationPref", "NarrowPart");
                        SupplementalE.Attributes.Add("nowrap", "nowrap");
                        SupplementalE.Attributes.Add("class", "TopToBottom");
                        MainFocus.Attributes.Add("width", "418");
                        MainFocus.Attributes.Add("class", "ZigZagSpanFirst");

                        InitMsnLayoutRow(SupplementalW, tr[0]);
                        InitMsnLayoutRow(MainFocus, tr[1]);
                        InitMsnLayoutRow(SupplementalE, tr[2]);
                        break;
                    }
                case "classictwocol":
                    {
                        SupplementalE.Visible = false;
                        SupplementalW.Attributes.Add("OrientationPref", "NarrowPart");
                        SupplementalW.Attributes.Add("class", "TopToBottom");
                        SupplementalW.Attributes.Add("width", "180");
                        SupplementalW.Attributes.Add("nowrap", "nowrap");
                        MainFocus.Attributes.Add("width", "598");
                        MainFocus.Attributes.Add("class", "ZigZagSpanFirst");

                        InitMsnLayoutRow(SupplementalW, tr[0]);
                        InitMsnLayoutRow(MainFocus, tr[1]);
                        break;
                    }
                // Mirror of classictwocol: the wide column comes first with row 0 and the narrow
                // east column takes row 1.
                case "backwardstwocol":
                    {
                        SupplementalW.Visible = false;
                        SupplementalE.Attributes.Add("width", "180");
                        SupplementalE.Attributes.Add("OrientationPref", "NarrowPart");
                        SupplementalE.Attributes.Add("nowrap", "nowrap");
                        SupplementalE.Attributes.Add("class", "TopToBottom");
                        MainFocus.Attributes.Add("width", "598");
                        MainFocus.Attributes.Add("class", "ZigZagSpanFirst");
                        InitMsnLayoutRow(MainFocus, tr[0]);
                        InitMsnLayoutRow(SupplementalE, tr[1]);
                        break;
                    }
                // Widths 180 + 299 + 299 = 778, with the two right-hand columns sharing the extra
                // width.
                case "rightheavythreecol":
                    {
                        SupplementalE.Attributes.Add("width", "299");
                        SupplementalE.Attributes.Add("nowrap", "nowrap");
                        SupplementalE.Attributes.Add("class", "TopToBottom");
                        SupplementalW.Attributes.Add("OrientationPref", "NarrowPart");
                        SupplementalW.Attributes.Add("class", "TopToBottom");
                        SupplementalW.Attributes.Add("width", "180");
                        SupplementalW.Attributes.Add("nowrap", "nowrap");
                        MainFocus.Attributes.Add("width", "299");
                        MainFocus.Attributes.Add("class", "TopToBottom");
                        InitMsnLayoutRow(SupplementalW, tr[0]);
                        InitMsnLayoutRow(MainFocus, tr[1]);
                        InitMsnLayoutRow(SupplementalE, tr[2]);
                        break;
                    }
            }
            //当操作完成后再次从主框架的布局中删掉广告位
            if (!editMode)  tr[0].Remove("adpart");
        }

    }

}
