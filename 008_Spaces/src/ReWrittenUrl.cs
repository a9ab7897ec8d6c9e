/*
 * Holds one URL rewrite rule, made of a compiled case-insensitive pattern and a replacement path.
 * IsMatch tests a URL against it, and Convert rewrites the URL and appends the query string.
 */
using System;
using System.Text.RegularExpressions;

namespace Spaces
{
    public class ReWrittenUrl
    {
        string _name; 
		string _path; 
		private Regex _regex = null;

        public ReWrittenUrl(string name, string pattern, string path)
		{ 
			_name = name; 
			_path = path; 

			_regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled); 
		}

        public bool IsMatch(string url)
        {
            Match m= _regex.Match(url);
            return m.Success;
        }

        public virtual string Convert(string url, string qs)
        {
            if (qs != null && qs.StartsWith("?"))
                qs = qs.Substring(1);
           
            // Example: pattern ^/blog/(\d+)$, path /post.aspx?id=$1, url /blog/5 and qs ?x=1 give
            // /post.aspx?id=5, and the '?' check below then appends &x=1. A null qs leaves a
            // trailing & or ?.
            string f = string.Format("{0}", _regex.Replace(url, _path));

            int p = f.IndexOf('?');
            if (p > -1)
                return string.Format("{0}&{1}", f, qs);
            else
                return string.Format("{0}?{1}", f, qs);

            
        }
    }
}
