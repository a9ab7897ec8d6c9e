using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.UI;

namespace Spaces.Controls
{
	/// <summary>
	/// Streams a stored file as an attachment, looked up by the key in the query string.
	/// </summary>
	public class Download : Page
	{
        protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
            string key = Request.QueryString["key"];

            // Keys shorter than 15 characters are rejected without a lookup; Response.End stops
            // the request, so nothing below runs.
            if (key == null || key.Length < 15)
            {
                Response.Write(string.Format("<font color=red>{0}</font>", "提取码无效！"));
                Response.End();
            }

            DataView dv = FileKeys.FileKeyToFilePath(key);

            // An unknown key only writes a message; the first matching row is used otherwise.
            if (dv == null || dv.Count <= 0)
            {
                Response.Write("<font color=red>" + Globals.Text["fileKey_Invalid"] + "</font>");
                return;
            }

            DataRow dr = dv[0].Row;
            // The account is trimmed but the directory is not.
            string account=dr["Account"].ToString().Trim();
            string directory = dr["Directory"].ToString();
            string name= dr["SourceName"].ToString();

            string virtualPath = Config.GetConfig().UploadFilesPath + @"\" + account + directory.Replace("/", @"\");
            virtualPath = Utils.Replace(virtualPath, @"[\\/]+", "/");
            virtualPath = Path.Combine(virtualPath, name);

            if (!File.Exists(virtualPath))
            {
                Response.Write(string.Format("<font color=red>{0}</font>",Globals.Text["fileKey_File_NotFound"]));
                return;
            }


            Stream iStream = null;


            // Buffer to read 10K bytes in chunk:
            byte[] buffer = new Byte[10000];

            // Length of the file:
            int length;

            // Total bytes to read:
            long dataToRead;

            // Identify the file to download including its path.
            string filepath = virtualPath;

            // Identify the file name.
            string filename = Path.GetFileName(filepath);

            try {


                    // Open the file.
                    iStream = new FileStream(filepath, FileMode.Open,
                                FileAccess.Read, FileShare.Read);


                    // Total bytes to read:
                    dataToRead = iStream.Length;

                    Response.ContentType = "application/octet-stream";
                    // The UTF-8 bytes of the name are URL-encoded so that non-ASCII names can be
                    // carried in the header.
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(filename)));


                    // Read the bytes.
                    while (dataToRead > 0)
                    {
                        // Verify that the client is connected.
                        if (Response.IsClientConnected)
                        {
                            // Read the data in buffer.
                            length = iStream.Read(buffer, 0, 10000);


                            // Write the data to the current output stream.
                            Response.OutputStream.Write(buffer, 0, length);


                            // Flush the data to the HTML output.
                            Response.Flush();
                            buffer = new Byte[10000];
                            // Read can return fewer than 10000 bytes, so the remaining count is
                            // reduced by what was actually read.
                            dataToRead = dataToRead - length;
                        }
                        else
                        {
                            //prevent infinite loop if user disconnects
                            dataToRead = -1;
                        }
                    }
            }
            catch (Exception ex)
            {
                // Trap the error, if any.
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                // The file is closed on every path, including when the client disconnects or an
                // error text is written.
                if (iStream != null)
                {
                    //Close the file.
                    iStream.Close();
                }
            }
        }
    }
}
