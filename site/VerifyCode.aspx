<%@ Page Language="C#" EnableViewState="false" %>
<%@ Import Namespace="System.Drawing" %>
<%@ Import Namespace="System.Drawing.Imaging" %>
<%-- The verify-code image of the register page and the comment forms: four digits, kept in Session["Verify"]. --%>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        Random rnd = new Random();
        string code = rnd.Next(1000, 10000).ToString();
        Session["Verify"] = code;

        using (Bitmap image = new Bitmap(60, 22))
        using (Graphics g = Graphics.FromImage(image))
        using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
        {
            g.Clear(Color.White);
            for (int i = 0; i < 6; i++)
                g.DrawLine(Pens.Silver, rnd.Next(60), rnd.Next(22), rnd.Next(60), rnd.Next(22));
            g.DrawString(code, font, Brushes.DarkBlue, 6, 2);
            Response.Clear();
            Response.ContentType = "image/gif";
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            image.Save(Response.OutputStream, ImageFormat.Gif);
        }
        Response.End();
    }
</script>
