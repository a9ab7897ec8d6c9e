/*
 * Builds starter text for a new file from its extension. The .htm, .html, .asp and .aspx types get
 * a doctype or directive line, an opening HTML/HEAD, a title and a META block that also closes
 * HEAD and holds an empty BODY. XML gets only a declaration line, and anything else gets an empty
 * string.
 */
using System;
using System.Web;
namespace Spaces
{
	public static class FileTemplate
	{

		/// <summary>
        /// 取得新建文本文件时的模板
		/// </summary>
		/// <param name="Ext">文件类型(扩展名)</param>
		/// <returns></returns>
		public static string CreateText(string Ext)
		{
			//模版
            string strTempHead = string.Empty;
			string strTempHtml,strTempMeata;
            string strTempTitle = "";

			//--头部
			strTempHtml= "<HTML>\r\n<HEAD>\r\n";
            strTempMeata = "<META http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\">\r\n";
            strTempMeata +="<META NAME=\"Generator\" CONTENT=\"Sample myhome系列软件\">\r\n";
            strTempMeata +="<META NAME=\"Author\" CONTENT=\"\">\r\n";
            strTempMeata +="<META NAME=\"Keywords\" CONTENT=\"http://www.sample-site.example\">\r\n";
            strTempMeata +="<META NAME=\"Description\" CONTENT=\"Sample myhome系列软件\">\r\n";
			strTempMeata +="</HEAD>\r\n<BODY>\r\n\r\n\r\n\r\n</BODY>\r\n</HTML>";

            // Lowercasing makes the match case-insensitive, so ".HTML" takes the ".html" branch; a
            // null Ext throws here.
            string MyExt = Ext.ToLower();
			switch(MyExt)
			{
				case ".htm":
				case ".html":
					strTempHead="<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">\r\n";
					strTempTitle="<TITLE>新建文档</TITLE>\r\n";
					break;
				case ".asp":
					strTempHead="<%@ LANGUAGE=\"VBSCRIPT\" CODEPAGE=\"936\" %>\r\n<%  Option Explicit Response.Buffer = True %>\r\n";
					strTempTitle="<TITLE>My New ASP Documen</TITLE>\r\n";
					break;
				case ".aspx":
					strTempHead="<%@ Page Language=\"C#\" ContentType=\"text/html\" ResponseEncoding=\"gb2312\"  %>\r\n";
					strTempTitle="<TITLE>My New ASP.NET  Document</TITLE>\r\n";
					break;
                case ".xml":
                    strTempHead = "<?xml version=\"1.0\" encoding=\"gb2312\" ?>\r\n";
                    break;
				default:
					strTempHead="";
					strTempHtml="";
					strTempHead="";
					strTempTitle="";
					break;
			}

			//如果是网页文件	
			if (MyExt == ".htm" || MyExt == ".html" || MyExt == ".aspx" || MyExt == ".asp")
			{
                // Order matters: strTempHtml opens HEAD and strTempMeata closes it, so the title
                // lands inside HEAD. For ".aspx" the result is the Page directive, then HTML and
                // HEAD, the title, the META lines and the BODY skeleton.
                return strTempHead + strTempHtml + strTempTitle + strTempMeata;
			}
			else if(MyExt == ".xml")
			{
				return strTempHead;
			}
            return string.Empty;
		}
	}
}
