using System;
using System.Windows.Forms;

namespace UnzipHelpFile
{
	static class Program
	{
		/// <summary>
		/// The installer starts this with the install folder as the one argument.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new Form1(args));
		}
	}
}
