/*
 * Runs as an installer custom action that sets up a SQL Server database and a web site's settings
 * from Context.Parameters (server, user, pwd, dbname, targetdir, virtualdir). Install first
 * creates an empty database through a connection to master. It then runs the db.sql script from
 * the install folder into that database with osql, and deletes the script only if osql succeeds.
 * Finally it rewrites connection and folder settings in the site's Web.Config. Each failure is
 * rethrown, which stops the install at that step.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Xml;

namespace DBCustomAction
{
    /// <summary>
    /// 负责安装时创建数据库，并且向数据中插入初始数据
    /// </summary>
    [RunInstaller(true)]
    public class DBCustomAction : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Holds the container that InitializeComponent creates and Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            // Components are released only when disposing is true, that is, on an explicit Dispose
            // call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region <Installer> Methods
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public DBCustomAction()
        {
            InitializeComponent();
        }
        #region   private Methods
        /// <summary>
        ///从嵌入资源中获得SQL脚本
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        private string GetSql(string Name)
        {
            try
            {
                //获得当前的装配件
                Assembly _assems = System.Reflection.Assembly.GetExecutingAssembly();

                //opens a Stream for read a Manifest Resource from the specified assembly
                System.IO.Stream Stream = _assems.GetManifestResourceStream(_assems.GetName().Name + "." + Name);
                // The resource name is the assembly's simple name, a dot, then Name, so Name
                // "db.sql" in assembly "DBCustomAction" gives "DBCustomAction.db.sql". If no
                // resource matches, the stream is null and the StreamReader constructor throws,
                // which the catch logs and rethrows.
                System.IO.StreamReader Sr = new System.IO.StreamReader(Stream);
                return Sr.ReadToEnd();
            }
            catch (Exception e)
            {
                Console.Write("In GetSql:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// 执行SQL脚本
        /// </summary>
        /// <param name="conn">conn</param>
        /// <param name="DataBaseName">DataBaseName</param>
        /// <param name="Sql">Sql</param>
        private void ExecuteSql(string conn, string DataBaseName, string Sql)
        {
            // create the connection
            SqlConnection myConnection = new SqlConnection(conn);

            // create the insert command
            SqlCommand myCommand = new SqlCommand(Sql, myConnection);

            // The database is switched after opening so that Sql runs in DataBaseName and not in
            // the login's default database. Install passes "master" here for CREATE DATABASE.
            myCommand.Connection.Open();
            myCommand.Connection.ChangeDatabase(DataBaseName);
            try
            {
                // Sql is sent as one batch; a SQL error reaches the caller as an exception after
                // the finally closes the connection.
                myCommand.ExecuteNonQuery();

            }
            finally
            {
                myCommand.Connection.Close();
            }
        }

        protected void AddDBTable(string strDBName)
        {
        }

        private static string QuoteIdentifier(string name)
        {
            // Wraps name in square brackets and doubles each closing bracket, so "a]b" becomes
            // "[a]]b]" and stays one identifier; null becomes "[]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        private static string QuoteArgument(string value)
        {
            // Builds one double-quoted Windows command-line argument, where backslashes are
            // literal except in a run directly before a quote.
            var sb = new StringBuilder("\"");
            // Counts pending backslashes, because how many to write depends on the character that
            // follows them.
            int backslashes = 0;
            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                }
                else if (ch == '"')
                {
                    // Backslashes before a quote are doubled and one more escapes the quote, so
                    // a"b becomes a\"b and a\"b becomes a\\\"b.
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                    backslashes = 0;
                }
                else
                {
                    // Before an ordinary character, pending backslashes are written unchanged.
                    sb.Append('\\', backslashes);
                    sb.Append(ch);
                    backslashes = 0;
                }
            }
            // Trailing backslashes are doubled because the closing quote follows, so C:\dir\
            // becomes "C:\dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// 安装时调用的方法，水久地改变一个目标运行时状态。 重写Installer类的
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            try
            {
                // The connection string has no Initial Catalog, so ExecuteSql selects master
                // explicitly.
                var _connstrDB = string.Format("data source={0};user id={1};password={2};persist security info=false;packet size=4096", Context.Parameters["server"], Context.Parameters["user"], Context.Parameters["pwd"]);
                //Connection to create database
                ExecuteSql(_connstrDB, "master", "CREATE DATABASE " + QuoteIdentifier(Context.Parameters["dbname"]));

                //创建相关的表
                Process cmd = new Process();
                cmd.StartInfo.FileName = "osql.exe ";
                // -b makes osql return a nonzero exit code on SQL errors, which the check below
                // relies on. The -i path is targetdir plus "db.sql", so targetdir needs a trailing
                // separator: C:\site\ gives C:\site\db.sql.
                cmd.StartInfo.Arguments =string.Format(" -S {4} -b -U {0} -P {1} -d {2} -i {3}",QuoteArgument(Context.Parameters["user"]), QuoteArgument(Context.Parameters["pwd"]),QuoteArgument(Context.Parameters["dbname"]),QuoteArgument(Context.Parameters["targetdir"] + "db.sql"),QuoteArgument(Context.Parameters["server"]));
                // The exit code of osql is checked. If the script fails, the install stops before
                // deleting the script or editing the config.
                cmd.Start();
                // Waiting makes the exit code available and keeps the script file in place until
                // osql has finished with it.
                cmd.WaitForExit();
                var exitCode = cmd.ExitCode;
                cmd.Close();
                if (exitCode != 0)
                {
                    throw new InstallException("执行数据库脚本失败");
                }
                // Same path as the -i argument; it is deleted only after a zero exit code.
                var file = new FileInfo(string.Format("{0}db.sql", Context.Parameters["targetdir"]));
                if (file.Exists)
                {
                    file.Delete();
                }
            }
            catch (Exception d)
            {
                throw d;
            }
            try
            {

                var _virtualdir = Context.Parameters["virtualdir"];
                var xmldoc = new XmlDocument();
                var targetdir = Context.Parameters["targetdir"];

                // Unlike the db.sql path, a backslash is inserted here between targetdir and the
                // file name.
                var webConfig = new FileInfo(string.Format("{0}\\Web.Config", targetdir));
                if (!webConfig.Exists) { throw new InstallException("没有找到配置文件"); }
                xmldoc.Load(webConfig.FullName);
                // Takes the first configuration, disk and disk child elements in turn; if any is
                // absent the indexer returns null and the next line throws, aborting the install.
                var _appSettings = xmldoc["configuration"]["disk"]["disk"];
                // The connectionString, uploadFilesPath, blogAlbumPath and blogAlbumUrl attributes
                // must already exist on that element; their values are replaced, not added.
                _appSettings.Attributes["connectionString"].Value = string.Format("Persist Security Info=False;Data Source={0};Initial Catalog={1};User ID={2};Password={3};Packet Size=4096;Pooling=true;Max Pool Size=100;Min Pool Size=1",
                                                                       Context.Parameters["server"], Context.Parameters["dbname"], Context.Parameters["user"], Context.Parameters["pwd"]);

                // The UserDir and BlogImage folders are created under targetdir if missing, and
                // their full paths are stored.
                var _userfileuploadPath = targetdir + "UserDir";
                if (!Directory.Exists(_userfileuploadPath))
                {
                    Directory.CreateDirectory(_userfileuploadPath);
                }
                _appSettings.Attributes["uploadFilesPath"].Value = _userfileuploadPath;
                var _blogimagePath = targetdir + "BlogImage";
                if (!Directory.Exists(_blogimagePath))
                {
                    Directory.CreateDirectory(_blogimagePath);
                }
                _appSettings.Attributes["blogAlbumPath"].Value = _blogimagePath;
                // The URL is built from virtualdir, so "/blog" gives "/blog/blogimage".
                _appSettings.Attributes["blogAlbumUrl"].Value = string.Format("{0}/blogimage", _virtualdir);
                // The file is saved only after every attribute is set, so an earlier exception
                // leaves Web.Config unchanged.
                xmldoc.Save(webConfig.FullName);
            }
            catch (Exception ex)
            {

                throw ex;
            }





        }

    }


}
