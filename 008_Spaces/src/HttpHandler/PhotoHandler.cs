/*
 * Serves an XML slide list of a user's photos for one category, read from the Account and classID
 * query values. When both values are absent, or the photo lookup returns an empty list, a single
 * placeholder slide is written instead. Otherwise ProcessRequest builds a path template in the
 * pathFormat field and then calls WritePhotos, which fills that template for each photo. The outer
 * Data, slideData and slides elements are opened in ProcessRequest and closed there after
 * WritePhotos writes the slide elements.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml;

namespace Spaces.HttpHandler
{
    /// <summary>
    /// images.aspx 的HttpHandle类.
    /// 原URL:~/SiteResource/XmlDatas/images.aspx?Account={0}&classID={1}
    /// 新URL:~/home/Account/images/[classID]
    /// </summary>
    public class PhotoHandler : IHttpHandler
    {
        /// <summary>
        /// Set in ProcessRequest just before WritePhotos runs and read only by WritePhotos.
        /// </summary>
        private string pathFormat;

        public void ProcessRequest(HttpContext context)
        {
          

            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.ContentType = "text/xml";
            // Allows public caches to store the generated XML.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);

            string account = context.Request.QueryString["Account"];
            // A missing Account is treated as empty so it can be compared below.
            if (account == null) account = string.Empty;
            int classID = -1;
            try
            {
                // int.Parse throws on a missing or non-numeric value, and the catch turns any such
                // failure into -1; for example classID=abc gives -1.
                classID = int.Parse(context.Request.QueryString["classID"]);
            }
            catch
            {
                classID = -1;
            }


            // The placeholder is used here only when both values are missing; an account with no
            // valid classID still goes to the lookup with -1.
            if (account == string.Empty && classID == -1)
            {
                WriteDefaultPic(context.Response);
            }
            else
            {
                List<Photo> photos = Photos.GetPhotos(account, classID);
                // An empty result also gets the placeholder, so the client never receives an empty
                // slides element.
                if (photos.Count == 0)
                {
                    WriteDefaultPic(context.Response);
                    return;
                }
                // The inner "{0}" and "{1}" are inserted as literal text, leaving a template for a
                // second format; for example, PhotosUrl "/photos" and account "bob" give
                // "/photos/bob/{0}/{1}".
                pathFormat = string.Format("{0}/{1}/{2}/{3}", Config.GetConfig().PhotosUrl, account, "{0}", "{1}");

                XmlTextWriter xw = new XmlTextWriter(context.Response.Output);
                xw.Formatting = Formatting.Indented;
                xw.WriteStartDocument();
                xw.WriteStartElement("Data");
                xw.WriteAttributeString("localMode", "False");
                xw.WriteStartElement("slideData");
                xw.WriteStartElement("slides");
                xw.WriteAttributeString("start", "0");
                // The end attribute is the number of photos written.
                xw.WriteAttributeString("end", photos.Count.ToString());

                WritePhotos(xw, photos);

                // These close slides, slideData and Data, in that order.
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndDocument();
            }
        }


        /// <summary>
        /// Writes the same envelope as ProcessRequest, with one fixed slide that points at
        /// nophoto.gif under the application path.
        /// </summary>
        private void WriteDefaultPic(HttpResponse response)
        {
            XmlTextWriter xw = new XmlTextWriter(response.Output);
            xw.Formatting = Formatting.Indented;
            xw.WriteStartDocument();
            xw.WriteStartElement("Data");
            xw.WriteAttributeString("localMode", "False");
            xw.WriteStartElement("slideData");
            xw.WriteStartElement("slides");
            xw.WriteAttributeString("start", "0");
            // Here end is 0, although one slide follows.
            xw.WriteAttributeString("end", "0");

            xw.WriteStartElement("slide");
            xw.WriteStartElement("images");
            xw.WriteStartElement("image");
            xw.WriteAttributeString("size", "47134");
            xw.WriteAttributeString("width", "400");
            xw.WriteAttributeString("height", "400");
            xw.WriteString(string.Format("{0}/images/nophoto.gif", Globals.ApplicationPath));
            xw.WriteEndElement();
            xw.WriteStartElement("title");
            xw.WriteString("该相册还没有图片");
            xw.WriteEndElement();
            xw.WriteStartElement("details");
            xw.WriteString("该相册还没有图片");
            xw.WriteEndElement();
            // Closes images, slide, slides, slideData and Data.
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndElement();
            xw.WriteEndDocument();
        }

        /// <summary>
        /// Relies on pathFormat having been set by ProcessRequest first.
        /// </summary>
        private void WritePhotos(XmlTextWriter w, List<Photo> list)
        {
            foreach (Photo photo in list)
            {
                w.WriteStartElement("slide");
                w.WriteStartElement("images");
                w.WriteStartElement("image");
                w.WriteAttributeString("size", photo.Size.ToString());
                w.WriteAttributeString("width", photo.Width.ToString());
                w.WriteAttributeString("height", photo.Height.ToString());
                // Fills the template with category and file name; with the template above,
                // CategoryID 3 and Image "a.jpg" give "/photos/bob/3/a.jpg".
                w.WriteString(string.Format(pathFormat, photo.CategoryID, photo.Image));
                w.WriteEndElement();
                w.WriteStartElement("title");
                w.WriteString(photo.Title);
                w.WriteEndElement();
                w.WriteStartElement("details");
                w.WriteString(photo.Detail);
                w.WriteEndElement();
                // Closes images, then slide; the enclosing slides element stays open for the
                // caller.
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        public bool IsReusable
        {
            // pathFormat is stored in a field, so the instance is not reused across requests and
            // concurrent requests never share that field.
            get { return false; }
        }
    }
}
