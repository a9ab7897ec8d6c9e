/*
 * Runs at setup time to point the installed site's Web.Config at its install folder, using the
 * "targetdir" and "virtualdir" installer context parameters. Install loads the file, rewrites
 * attributes on the configuration/disk/disk element, creates the upload and image folders, and
 * then saves. GetSql reads an embedded text resource, and ExecuteSql runs a command against a
 * named database.
 */
using System;
using System.IO;
using System.Xml;
using System.Data.SqlClient;
using System.Collections;
using System.Configuration;
using System.Configuration.Install;
namespace DBCustomAction
{
	/// <summary>
	/// 安装时配置 Web.Config 的自定义操作类
	/// </summary>
	[System.ComponentModel.RunInstaller(true)] 
	public class DBCustomAction:System.Configuration.Install.Installer
	{
		/// <summary>
		/// Created in InitializeComponent and released in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		public DBCustomAction()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The resource name is the assembly's simple name, a dot, then Name, so "DBCustomAction"
		/// plus "a.sql" gives "DBCustomAction.a.sql". The whole stream is returned as one string,
		/// and any error is written to the console and rethrown.
		/// </summary>
		private string GetSql(string Name)
		{
			try
			{
				System.Reflection.Assembly AssemblySelf = System.Reflection.Assembly.GetExecutingAssembly();
                Stream file=AssemblySelf.GetManifestResourceStream(AssemblySelf.GetName().Name+"."+Name);
				StreamReader sr=new StreamReader(file);
				return sr.ReadToEnd();
			}
			catch(Exception ex)
			{
				System.Console.Write("In GetSql:" + ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// The connection string picks the server, and ChangeDatabase then switches to DataBaseName
		/// before the command runs. The finally block closes the connection even when the command
		/// fails.
		/// </summary>
		private void ExecuteSql(string conn,string DataBaseName,string Sql)
		{
			
			SqlConnection objconn=new SqlConnection(conn);
            SqlCommand cmd = new SqlCommand(Sql, objconn);				
			cmd.Connection.Open();
			cmd.Connection.ChangeDatabase(DataBaseName);
			try	
			{
				cmd.ExecuteNonQuery();
			}
			finally	
			{
				cmd.Connection.Close();
			}
			
		}

		protected void AddDBTable(string strDBName)
		{
			return;
		}

		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install (stateSaver);
			try
			{
				// These parameters are supplied by the installer context, typically from the
				// setup's custom action data.
				string BlogPath=Context.Parameters["virtualdir"];
				XmlDocument myDoc=new XmlDocument();
				
				//web.config 内容替换
				string PhysicalDir=Context.Parameters["targetdir"];
				FileInfo fileNode=new FileInfo(string.Format("{0}\\Web.Config",PhysicalDir));
				if(!fileNode.Exists)
				{
					throw new InstallException("没有找到配置文件");
				}

				myDoc.Load(fileNode.FullName);
				// Each indexer returns the first child element with that name. The element and
				// each attribute set below must already exist, or a NullReferenceException is
				// thrown.
				XmlNode root=myDoc["configuration"]["disk"]["disk"];
				root.Attributes["connectionString"].Value=string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}myblog.config",PhysicalDir);
				//文件上传目录
				string uploadFilesPath=PhysicalDir+"UserDir";
				if(!Directory.Exists(uploadFilesPath))
				{
					Directory.CreateDirectory(uploadFilesPath);
				}
				root.Attributes["uploadFilesPath"].Value=uploadFilesPath;

				// The literal {0} is kept for later formatting. For example, virtualdir "/blog"
				// gives "/blog/{0}/default.aspx".
				root.Attributes["defaultDomain"].Value=BlogPath+"/{0}/default.aspx";

				string imagepath=PhysicalDir+"BlogImage";
				if(!Directory.Exists(imagepath))
				{
					Directory.CreateDirectory(imagepath);
				}
				root.Attributes["blogAlbumPath"].Value=imagepath;
				root.Attributes["blogAlbumUrl"].Value=string.Format("{0}/blogimage",BlogPath);

				// The file is written only after every attribute is set. A failure before this
				// point leaves Web.Config unchanged, though folders may already have been created.
				myDoc.Save(fileNode.FullName);
				
			}
			catch(Exception e)
			{
				throw e;
			}


		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
