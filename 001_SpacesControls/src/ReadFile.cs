/*
 * Sends the current user file's raw contents into the response, or writes the ReadFile_NotExists
 * or ReadFile_Length_Wrong text instead when the file record or the file on disk is missing, or
 * when the file is larger than 1046576 bytes.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Spaces;
using System.IO;
using Wellalix.WebUI;
using Wellalix.Security;

namespace Spaces.Controls
{
    public class ReadFile : FileSkinnedWebControl
    {
        private string skinFilename = "ReadFile.ascx";
        public ReadFile()
        {
            if (SkinFilename == null)
                SkinFilename = skinFilename;
        }
        protected override void InitializeSkin(Control skin)
        {
            ReadDoc();
        }


        void ReadDoc()
        {
            UserFile file = Tools.GetCurrentFile();
            // Both missing cases write the message and rely on Response.End to stop the method
            // before the file record or FileInfo is used further.
            if (file == null)
            {
                blogContext.Context.Response.Write(Globals.Text["ReadFile_NotExists"]);
                blogContext.Context.Response.End();
            }

            string filePath = Tools.GetFilePath(SpacesContext.Current.Account, file);
            FileInfo f = new FileInfo(filePath);
            //验证对应的文件存不存在
            if (!f.Exists)
            {
                blogContext.Context.Response.Write(Globals.Text["ReadFile_NotExists"]);
                blogContext.Context.Response.End();
            }
            //大于1M这个文件
            if (f.Length > 1046576L)
            {
                f = null;
                blogContext.Context.Response.Write(Globals.Text["ReadFile_Length_Wrong"]);
                return;
            }

            blogContext.Context.Response.WriteFile(f.FullName);
        }
    }
}
