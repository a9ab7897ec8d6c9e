/*
 * Sets up a file-space home page by showing or hiding its directory list, file list and upload
 * controls according to the space's limit flags. The checks apply only to a viewer who is not the
 * space administrator. The administrator sees every control the skin contains.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class DiskHome : DiskSkinnedWebControl
    {
        #region Construction

        public DiskHome()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }
        }
        #endregion

        #region private member

        private DirectoryList dirList;
        private FileList fileList;
        private UpFile upFile;
        private string skinFilename = "DiskHome.ascx";

        #endregion

        #region Override Method

        protected override void InitializeSkin(Control skin)
        {
            if (!this.IsAdministrator)
            {
                dirList = skin.FindControl("DirectoryList") as DirectoryList;
                fileList = skin.FindControl("FileList") as FileList;
                upFile = skin.FindControl("UpFile") as UpFile;

                // Controls missing from the skin are skipped. A failed 'L' check hides both list
                // views.
                if ((dirList != null) && !Utils.VerifyLimit(Limits, 'L'))
                {
                    dirList.Visible = false;
                }

                if ((fileList != null) && !Utils.VerifyLimit(Limits, 'L'))
                {
                    fileList.Visible = false;
                }

                if (upFile != null)
                {
                    // Upload needs both the 'L' and the 'W' checks to pass, so it can be hidden
                    // while the lists stay visible.
                    if (!Utils.VerifyLimit(Limits, 'L') || !Utils.VerifyLimit(Limits, 'W'))
                    {
                       upFile.Visible = false;
                    }
                }

                InitDir(dirList);
            }
        }
        #endregion

        #region private method

        private void InitDir(DirectoryList dirList)
        {
        }
        #endregion
    }
}
