/*
 * Tests the helper end to end by starting it as a separate Mono process on a temporary install
 * folder. Each test builds its zip archives with ZipFile first, then checks the files the process
 * leaves and the log text it writes. Run gives every call its own event log folder, so each call
 * reads only its own entries. Every failure case must still exit with code 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace UnzipHelpFile.Tests
{
	/// <summary>
	/// Runs UnzipHelpFile.exe under Mono the way the installer runs it, with an install folder
	/// of the test's own and Mono's local event log in a folder of its own.
	/// </summary>
	public class UnzipHelpFileTests
	{
		/// <summary>
		/// Starts the program, checks that it exits 0 and returns the text of its log entries.
		/// </summary>
		private static string Run(params string[] args)
		{
			string logFolder = Directory.CreateTempSubdirectory().FullName;
			ProcessStartInfo startInfo = new ProcessStartInfo("mono");
			startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UnzipHelpFile.exe"));
			foreach(string arg in args)
				startInfo.ArgumentList.Add(arg);
			startInfo.Environment["MONO_EVENTLOG_TYPE"] = "local:" + logFolder;
			using(Process process = Process.Start(startInfo))
			{
				// WaitForExit returns false after 60000 ms, so a program stuck waiting fails the
				// test instead of blocking it.
				Assert.True(process.WaitForExit(60000), "UnzipHelpFile.exe did not exit within a minute.");
				Assert.Equal(0, process.ExitCode);
			}
			// All entries are joined with newlines, so callers can search every entry with one
			// Contains.
			return string.Join("\n", Directory.GetFiles(Path.Combine(logFolder, "Application"), "*.log").Select(File.ReadAllText));
		}

		[Fact]
		public void UnpacksArchiveOverOldHelpFolder()
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			string help = Path.Combine(folder, "Help");
			Directory.CreateDirectory(help);
			File.WriteAllText(Path.Combine(help, "stale.htm"), "stale");
			using(ZipArchive zip = ZipFile.Open(Path.Combine(folder, "AM_Help.zip"), ZipArchiveMode.Create))
			{
				zip.CreateEntry("index.htm");
				// The slash in the entry name makes extraction create a topics subfolder.
				zip.CreateEntry("topics/intro.htm");
			}

			string log = Run(folder);

			string[] files = Directory.GetFiles(help, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(help, f)).OrderBy(f => f).ToArray();
			Assert.Equal(new[] { "index.htm", Path.Combine("topics", "intro.htm") }, files);
			Assert.Contains("Installing HTML Help to [" + help + "]", log);
			Assert.Contains("Previous \\Help directory removed successfully.", log);
		}

		[Theory]
		[InlineData(new[] { "AM_Help.zip", "AME_Help.zip" }, "AM_Help.zip")]
		[InlineData(new[] { "AME_Help.zip" }, "AME_Help.zip")]
		public void PrefersAmArchiveOverAme(string[] archives, string expected)
		{
			string folder = Directory.CreateTempSubdirectory().FullName;
			foreach(string archive in archives)
			{
				using(ZipArchive zip = ZipFile.Open(Path.Combine(folder, archive), ZipArchiveMode.Create))
				{
					// Naming the entry after its archive shows which archive was unpacked; with
					// both archives present, only "AM_Help.zip.htm" may appear.
					zip.CreateEntry(archive + ".htm");
				}
			}

			Run(folder);

			Assert.Equal(new[] { expected + ".htm" }, Directory.GetFiles(Path.Combine(folder, "Help")).Select(Path.GetFileName));
		}

		[Fact]
		public void LogsEachFailureAndStillExits()
		{
			Assert.Contains("No install folder specified for help file installation.", Run());

			string noArchive = Directory.CreateTempSubdirectory().FullName;
			Assert.Contains("Help archive [] not found.", Run(noArchive));
			// Without an archive, no Help folder may be created.
			Assert.False(Directory.Exists(Path.Combine(noArchive, "Help")));

			string badArchive = Directory.CreateTempSubdirectory().FullName;
			// A plain text file under the archive name makes extraction fail, which must be logged
			// while the exit code stays 0.
			File.WriteAllText(Path.Combine(badArchive, "AM_Help.zip"), "not a zip");
			Assert.Contains("Error when uncompressing help archive.", Run(badArchive));
		}
	}
}
