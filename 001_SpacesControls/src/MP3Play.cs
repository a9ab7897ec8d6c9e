/*
 * Plays a music file in the browser. It loads MP3Play.ascx through the file base class and, when
 * the skin has both the FileName and Embed elements, points them at the file's address. Playback
 * needs an 'R' in Limits. A link-type file uses its stored source address, while a stored file
 * must exist on disk and is served through the download page.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI.HtmlControls;

namespace Spaces.Controls
{
    public class MP3Play : FileSkinnedWebControl
    {
        private HtmlGenericControl FileName;
        private HtmlGenericControl Embed;
        private Literal MusicName;

        private string skinFilename = "MP3Play.ascx";

        public MP3Play()
        {
            if (this.SkinFilename == null)
            {
                this.SkinFilename = skinFilename;
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            FileName = skin.FindControl("FileName") as HtmlGenericControl;
            Embed = skin.FindControl("Embed") as HtmlGenericControl;
            MusicName = skin.FindControl("MusicName") as Literal;
            // MusicName is not part of this check, and PlayMP3 sets its text in both branches.
            if (FileName != null && Embed != null)
            {
                PlayMP3();
            }
        }

        private void PlayMP3()
        {
            // Without an 'R' in the limit string, an alert script is written and Response.End
            // stops the rest of the page.
            if (!Utils.VerifyLimit(this.Limits, 'R'))
            {
                this.blogContext.Context.Response.Write("<script>alert('" + Globals.Text["MP3Play_Permission"] + "')</script>");
                this.blogContext.Context.Response.End();
            }
            // For a link-type file, the stored source name is used directly as the player address
            // and no disk check is made.
            if (CurrentFile.Attribute == FileAttribute.Url)
            {
                MusicName.Text = CurrentFile.Name;
                FileName.Attributes.Add("value", CurrentFile.SourceName);
                Embed.Attributes.Add("src", CurrentFile.SourceName);
            }
            else
            {
                // For a stored file, the physical path must exist, or an alert is written and the
                // response ends. The player is then given the download-page URL built from the
                // account and file ID, not the disk path.
                string path = Tools.GetFilePath(Account, CurrentFile);
                System.IO.FileInfo file = new System.IO.FileInfo(path);
                if (!file.Exists)
                {
                    this.blogContext.Context.Response.Write("<script>alert('" + Globals.Text["MP3Play_noExisting"] + "')</script>");
                    this.blogContext.Context.Response.End();
                }
                MusicName.Text = CurrentFile.Name;
                FileName.Attributes.Add("value", Globals.GetSiteUrls().DownloadPage(Account, CurrentFile.FileID));
                Embed.Attributes.Add("src", Globals.GetSiteUrls().DownloadPage(Account, CurrentFile.FileID));
            }
        }
    }
}
