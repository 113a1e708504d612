using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;

namespace UnzipHelpFile
{
	/// <summary>
	/// This is the only form in the program, and it's used in a only
	/// temporary manner just to get into the running.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private string[] m_CommandLine = null;
		private System.ComponentModel.IContainer components = null;

		public Form1(string []args)
		{
			InitializeComponent();
			m_CommandLine = args;
		}




		/// <summary>
		/// This is the main method that provides the meat and potatoes of
		/// what we need this program for: The Unarchiving of the archived
		/// help files that were previously installed.
		/// </summary>
		private void DoStuff()
		{
			string eventlogSource = "Automate Installer";
			string eventlogMessage = null;

			// The install folder is expected as the first command-line argument; any extra
			// arguments are ignored.
			if(m_CommandLine.Length==0)
			{
				eventlogMessage = string.Format("No install folder specified for help file installation."); //@
				SafelyWriteToEventlog(eventlogSource, eventlogMessage, EventLogEntryType.Warning);
				return;
			}
			string strMainInstallFolder = m_CommandLine[0];
			string strHtmlHelpFolder = Path.Combine(strMainInstallFolder, "Help");
			string strHelpArchiveAM = Path.Combine(strMainInstallFolder, "AM_Help.zip");
			string strHelpArchiveAME = Path.Combine(strMainInstallFolder, "AME_Help.zip");
			string strHelpArchive = string.Empty;	// which one it will be.

			// AM_Help.zip wins when both archives are present; AME_Help.zip is only used when the
			// AM one is missing.
			if(File.Exists(strHelpArchiveAM))
				strHelpArchive = strHelpArchiveAM;
			else if(File.Exists(strHelpArchiveAME))
				strHelpArchive = strHelpArchiveAME;

			eventlogMessage = string.Format("Installing HTML Help to [{0}]", strHtmlHelpFolder); //@
			SafelyWriteToEventlog(eventlogSource, eventlogMessage, EventLogEntryType.Warning);


			// When neither archive exists, strHelpArchive stays empty and File.Exists returns
			// false for it, so this also covers the no-archive case.
			if(!File.Exists(strHelpArchive))
			{
				eventlogMessage = string.Format("Help archive [{0}] not found.", strHelpArchive); //@
				SafelyWriteToEventlog(eventlogSource, eventlogMessage, EventLogEntryType.Warning);
				return;
			}


			// Delete existing HTML Help folder - unconditionally if it exists.
			// Yes, Setup has already been asked whether to overwrite or not when installing.
			// At this point, we can assume that Setup is okay with just wiping the folder out.
			if(Directory.Exists(strHtmlHelpFolder))
			{
				SafelyWriteToEventlog(eventlogSource, "\\Help directory already exists. Will try to remove directory...", EventLogEntryType.Warning);
				try
				{
					// Recursive delete removes every file and subfolder; if it fails, extraction
					// is skipped so files are never laid over a half-deleted folder.
					Directory.Delete(strHtmlHelpFolder, true);
					SafelyWriteToEventlog(eventlogSource, "Previous \\Help directory removed successfully.", EventLogEntryType.Warning);
				}
				catch(Exception)
				{
					SafelyWriteToEventlog(eventlogSource, "Error when deleting existing \\Help directory.", EventLogEntryType.Warning);
					return;
				}
			}
			else
			{
				SafelyWriteToEventlog(eventlogSource, "HTML Help folder not found.", EventLogEntryType.Warning);
			}

			// Now try to extract the files.
			try
			{
				eventlogMessage = string.Format("Uncompressing help archive."); //@
				SafelyWriteToEventlog(eventlogSource, eventlogMessage, EventLogEntryType.Warning);

				using(ZipArchive archive = ZipFile.Open(strHelpArchive, ZipArchiveMode.Read))
				{
					// ExtractToDirectory throws if a target file already exists, so this relies on
					// the Help folder having been deleted above; a failure partway leaves a
					// partial Help folder.
					archive.ExtractToDirectory(strHtmlHelpFolder);
				}
			}
			catch(Exception)
			{
				SafelyWriteToEventlog(eventlogSource, "Error when uncompressing help archive.", EventLogEntryType.Warning);
				return;
			}
		}




		public static void SafelyWriteToEventlog(string Source, string Message, EventLogEntryType theEventLogEntryType)
		{
			try
			{
				// WriteEntry can throw when the source is not registered or the process lacks
				// rights to create it; logging failures are swallowed so they never stop the
				// unzip.
				System.Diagnostics.EventLog.WriteEntry(Source, Message, theEventLogEntryType);
			}
			catch {}
		}






		/// <summary>
		/// After this form has been shown, the program will
		/// terminate.
		/// </summary>
		private void Form1_Shown(object sender, System.EventArgs e)
		{
			// The work runs on Shown, after the form exists, and the form is hidden first so
			// nothing stays visible while extracting.
			this.Hide();
			DoStuff();
			this.Close();
			// Exit runs even after an early return in DoStuff, so the helper always terminates.
			Application.Exit();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.SuspendLayout();
			// 
			// Form1
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
