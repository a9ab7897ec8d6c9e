/*
 * Builds a whole page as text from the skin's html/default.htm template and writes it straight to
 * the response. Rows come from the user's own layout or, failing that, from the theme named in
 * UserConfig.Theme. Each row's cells are loaded as HTML parts, concatenated and placed into that
 * row's numbered placeholder. Title, account, skin path and application path tokens are then
 * substituted.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using Spaces;
using System.IO;
using Wellalix.WebUI;
using Wellalix.Security;
using System.ComponentModel.Design;
namespace Spaces.Controls
{
    public class HtmlDefaultTemplate : MasterPageBase
    {
        protected override void InitializeSkin(Control skin)
        {
            List<ThemeRow> tr;
            if (this.UserConfig.Layout != null)
            {
                tr = this.UserConfig.Layout.Rows;
            }
            else
            {
                Theme t = Globals.GetThemes().FindSpacesTheme(this.UserConfig.Theme);
                tr = t.Rows;
            }
            int rowCount = tr.Count;   //获取当前模板的总行数                        
            //获取模板页面路径
            string skinPath = Globals.GetSkinPath();
            string htmlPartName = "default.htm";
            string path =skinPath + "/html";
            string html=context.Context.Server.MapPath(path);//获取html 分部模块路径
            string themePath = Path.Combine(html, htmlPartName);//拼接文件路径

            //读取出默认模板
            string defaultSkin = HtmlTemplate.LoadHtml(themePath);
            // Only the title is HTML-encoded; the other tokens below are inserted as they are.
            defaultSkin = defaultSkin.Replace("[#HeadTitle]", HttpUtility.HtmlEncode(this.UserConfig.Title));

            //遍历各行模块
            for (int i = 0; i < rowCount; i++)
            {
                string rowColumn = "";   //每行的列数
                rowColumn = InitThemeRow(tr[i]);   //初始化当前行
                // Placeholders are numbered from one: row index 0 fills [##ThemeRow1] and index 2
                // fills [##ThemeRow3]; a row with no matching placeholder in the template is
                // dropped.
                defaultSkin = defaultSkin.Replace(
                                     string.Format("[##ThemeRow{0}]", i + 1),
                                     rowColumn);
            }
            // These tokens are replaced after the rows are inserted, so any [%Account],
            // [%SkinPath] or [%ApplicationPath] inside the loaded parts is filled as well.
            defaultSkin = defaultSkin.Replace("[%Account]", this.UserConfig.Account);           
            defaultSkin = defaultSkin.Replace("[%SkinPath]", skinPath);
            defaultSkin = defaultSkin.Replace("[%ApplicationPath]", Globals.ApplicationPath);
            //写出html内容
           context.Context.Response.Write(defaultSkin);
        }
        /// <summary>
        /// 初始化每一行
        /// </summary>
        /// <param name="themeRow"></param>
        /// <returns></returns>
        private string InitThemeRow(ThemeRow themeRow)
        {
            //初始化每一行的列数据            
          StringBuilder  stReturn = new StringBuilder();
            foreach (ThemeCell cell in themeRow.Cells)
            {              
              stReturn.Append(HtmlTemplate.LoadPart(cell));
            }
            return stReturn.ToString();
        }    
    }
}
