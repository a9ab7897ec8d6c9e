/*
 * Skinned control that turns the music box list of blogContext.UserConfig into a script block of
 * add_MusicToList calls and writes it into the skin's musicList literal.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Text;
using Spaces;

namespace Spaces.Controls
{

    public class MusicBox : SkinnedWebControl
    {
		private Literal musicList;
        private string skinFilename = "MusicBox.ascx";

		public MusicBox()
		{
            if (this.SkinFilename == null)
                this.SkinFilename = skinFilename;
        }

        protected override void InitializeSkin(System.Web.UI.Control skin)
        {
            musicList = skin.FindControl("musicList") as Literal;
            if (musicList != null)
            {
                BindJavaScript();
            }
        }

        /// <summary>
        /// 处理回车换行
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string musicFormat(string str)
        {
            // Quote, backslash, angle brackets, CR and LF become spaces, so the text can sit
            // inside a single-quoted script string; e.g. "It's me" becomes "It s me".
            str = str.Replace('\'', ' ').Replace('\\', ' ').Replace('<', ' ').Replace('>', ' ').Replace('\n', ' ').Replace('\r', ' ');
            return str;
        }

        private void BindJavaScript()
        {
            UserConfig config = this.blogContext.UserConfig;
            List<UserFile> _musicBox = config.MusicBox;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<script TYPE=\"text/javascript\">\n");
            for (int i = 0;i<_musicBox.Count;i++)
            {
                // The name passes through musicFormat before FormatFileName is applied.
                string s= Utils.FormatFileName(musicFormat(_musicBox[i].Name),5);
                // Web media items get a direct music URL from their source name; all others point
                // at the owner's download page for that file id.
                if(_musicBox[i].Attribute==FileAttribute.WebMedia)
                    stringBuilder.AppendFormat(" add_MusicToList(new musicItem('{0}','{1}','{2}'));\n", s, musicFormat(_musicBox[i].Description), Utils.GetMusicURL(_musicBox[i].SourceName));
                else
                    stringBuilder.AppendFormat(" add_MusicToList(new musicItem('{0}','{1}','{2}'));\n", s, musicFormat(_musicBox[i].Description), Globals.GetSiteUrls().DownloadPage(config.Account ,_musicBox[i].FileID));
            }
            stringBuilder.Append("</script>\n");
            this.musicList.Text = stringBuilder.ToString();
        }
    }
}
