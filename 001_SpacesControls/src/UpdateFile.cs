/*
 * Edits an existing disk file's name, description, tags and price. InitializeSkin redirects anyone
 * other than the space owner, finds the skin controls, hooks the save button and fills the form
 * from CurrentFile through BindList. On click, OnUpdateFile copies the fields back, turns the
 * price and its unit into a single stored number, saves through Files.UpdateFile and redirects to
 * the file's directory.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class UpdateFile : FileSkinnedWebControl
    {
        TextBox txtFileName;
        DropDownList dropFileVisit;
        DropDownList dropFilePriceType;
        TextBox txtFilePrice;
        TextBox txtFileDesc;
        TextBox txtTags;
        Button btnFile;

        string skinFilename = "UpdateFile.ascx";

        /// <summary>
        /// The default skin name is used only when no skin file has been set already.
        /// </summary>
        public UpdateFile()
        {
            if (SkinFilename == null)
            {
                SkinFilename = skinFilename;
            }
        }

        protected override void InitializeSkin(Control skin)
        {
            string aUserName = blogContext.Context.User.Identity.Name;
            // An empty name covers an anonymous visitor. Response.Redirect(url) ends the response,
            // so no other user reaches the control lookups.
            if (aUserName == string.Empty || aUserName != blogContext.Account)
            {
                blogContext.Context.Response.Redirect(Globals.GetSiteUrls().DiskHome(blogContext.Account));
            }

            txtFileName = skin.FindControl("txtFileName") as TextBox;
            dropFileVisit = skin.FindControl("dropFileVisit") as DropDownList;
            dropFilePriceType = skin.FindControl("dropFilePriceType") as DropDownList;
            txtFilePrice = skin.FindControl("txtFilePrice") as TextBox;
            txtFileDesc = skin.FindControl("txtFileDesc") as TextBox;
            txtTags = skin.FindControl("txtTags") as TextBox;
            btnFile = skin.FindControl("btnFile") as Button;

            if (btnFile != null)
            {
                btnFile.Click += new EventHandler(OnUpdateFile);
            }
            // BindList writes to every text box and list without null checks, so the skin must
            // contain all of them.
            BindList();
        }

        void BindList()
        {
            txtFileName.Text = CurrentFile.Name;
            txtFileDesc.Text = CurrentFile.Description;
            txtTags.Text = Utils.TagsToString(CurrentFile.Tags);

            // Price is split into a number and a unit: unit "1" is as is, "2" is times 10, "3" is
            // times 1000. The larger unit is checked last so it wins. For example, 3000 becomes
            // "2" with 300, then "3" with 3. 25 keeps the text "25" and the skin's default unit.
            if (CurrentFile.Price > 0)
            {
                dropFileVisit.SelectedValue = "1";
                txtFilePrice.Text = CurrentFile.Price.ToString();
            }
            else
            {
                dropFileVisit.SelectedValue = "0";
            }

            if (CurrentFile.Price >= 10 && CurrentFile.Price % 10 == 0)
            {
                dropFilePriceType.SelectedValue = "2";
                txtFilePrice.Text = (CurrentFile.Price / 10).ToString();
            }
            if (CurrentFile.Price >= 1000 && CurrentFile.Price % 1000 == 0)
            {
                dropFilePriceType.SelectedValue = "3";
                txtFilePrice.Text = (CurrentFile.Price / 1000).ToString();
            }
        }

        void OnUpdateFile(object sender, EventArgs e)
        {
            CurrentFile.Name = txtFileName.Text;
            CurrentFile.Updated = DateTime.Now;
            CurrentFile.Description = txtFileDesc.Text;
            CurrentFile.Tags = Utils.GetTags(txtTags.Text);

           

            // This reverses BindList: unit "3" with "3" entered gives 3000, and "2" with "15"
            // gives 150.
            Int32 price = 0;

            if (dropFileVisit.SelectedValue == "1")
            {
                // If the entry is not a valid integer, Parse throws, the catch leaves the old
                // Price in place, and the other edited fields are still saved.
                try
                {
                    switch (dropFilePriceType.SelectedValue)
                    {
                        case "1":
                            price = Int32.Parse(txtFilePrice.Text.Trim());
                            break;
                        case "2":
                            price = Int32.Parse(txtFilePrice.Text.Trim()) * 10;
                            break;
                        case "3":
                            price = Int32.Parse(txtFilePrice.Text.Trim()) * 1000;
                            break;
                        default:
                            price = 0;
                            break;
                    }
                    CurrentFile.Price = price;
                }
                catch
                {
                    
                }
                
            }
            else
            {
                CurrentFile.Price = 0;
            }
            Files.UpdateFile(CurrentFile);
            
            // Returns to the listing of the directory that holds the edited file.
            blogContext.Context.Response.Redirect(Globals.GetSiteUrls().UserDisk(this.UserConfig.Account, CurrentFile.DirectoryID));
        }
    }
}
