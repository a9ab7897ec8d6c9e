// A small replacement, written from its callers, of the maker's library that can't be had
// (namespace Wellalix.Upload.UI): the progress bar of UploadHelper.RegisterProgressBar.
namespace Wellalix.Upload.UI
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Makes an upload button's form post as multipart/form-data and, where the browser can,
    /// send it by XMLHttpRequest with a bar after the button showing how much has gone up;
    /// the answer then replaces the page (or, after a redirect, the browser goes there).
    /// Browsers without FormData post the form the plain way.
    /// </summary>
    public static class UploadProgressBar
    {
        private const string ScriptKey = "uploadWithProgress";
        private const string Script =
            "function uploadWithProgress(btn, validate) {\n" +
            "  var f = btn.form;\n" +
            "  if (!f || !window.FormData || !window.XMLHttpRequest) return true;\n" +
            "  if (validate && typeof(Page_ClientValidate) == 'function' && !Page_ClientValidate()) return false;\n" +
            "  var fd = new FormData(f);\n" +
            "  fd.append(btn.name, btn.value);\n" +
            "  var bar = document.getElementById(btn.id + '_bar');\n" +
            "  if (!bar) {\n" +
            "    bar = document.createElement('span');\n" +
            "    bar.id = btn.id + '_bar';\n" +
            "    btn.parentNode.insertBefore(bar, btn.nextSibling);\n" +
            "  }\n" +
            "  var x = new XMLHttpRequest();\n" +
            "  x.upload.onprogress = function (e) {\n" +
            "    if (!e.lengthComputable) return;\n" +
            "    var p = Math.floor(e.loaded * 100 / e.total);\n" +
            "    bar.innerHTML = ' <span style=\"display:inline-block;width:100px;height:8px;border:1px solid #999;vertical-align:middle\">'\n" +
            "      + '<span style=\"display:block;height:8px;background:#69c;width:' + p + '%\"></span></span> ' + p + '%';\n" +
            "  };\n" +
            "  x.onload = function () {\n" +
            "    if (x.responseURL && x.responseURL != f.action) { location.href = x.responseURL; return; }\n" +
            "    document.open(); document.write(x.responseText); document.close();\n" +
            "  };\n" +
            "  x.onerror = function () { bar.innerHTML = ''; btn.disabled = false; };\n" +
            "  x.open('POST', f.action);\n" +
            "  x.send(fd);\n" +
            "  btn.disabled = true;\n" +
            "  return false;\n" +
            "}\n";

        public static void Register(Button btn, bool validate)
        {
            string onClick = "return uploadWithProgress(this, " + (validate ? "true" : "false") + ");";
            btn.PreRender += delegate(object sender, EventArgs e)
            {
                Page page = btn.Page;
                if (page.Form != null)
                    page.Form.Enctype = "multipart/form-data";
                page.ClientScript.RegisterClientScriptBlock(typeof(UploadProgressBar), ScriptKey, Script, true);
                btn.OnClientClick = onClick;
            };
        }
    }
}
