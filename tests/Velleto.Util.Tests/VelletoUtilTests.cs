/*
 * Tests the Velleto.Util helpers: copying and comparing Dbmap objects, building drop-down tables,
 * collecting regex matches from GB2312 files, and running commands. Against outside services it
 * sends mail, posts XML to a host admin and runs the Dbmap example under mono. Temporary folders
 * get Guid names and are deleted at the end.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using NUnit.Framework;
using Velleto.Util.Common;
using Velleto.Util.Dbmap;

namespace Velleto.Util.Test
{
	/// <summary>
	/// A Dbmap with three typed fields for the clone and change tests.
	/// </summary>
	public class SampleMap : DbmapAbstract
	{
		public SampleMap()
		{
			Add("Name", new DbmapValue(typeof(string)));
			Add("Count", new DbmapValue(typeof(int)));
			Add("Total", new DbmapValue(typeof(long)));
		}
	}

	[TestFixture]
	public class DbmapTest
	{
		[Test]
		public void CloneCopiesEveryKeyAndChangeAreaListsOnlyChangedKeys()
		{
			SampleMap old = new SampleMap();
			old["Name"] = "a";
			SampleMap copy = (SampleMap)DbmapFactory.CloneDbmap(old);
			Assert.AreEqual("a", copy["Name"]);
			// Unset fields read as the zero of their declared type: an int 0 for Count and a long
			// 0 for Total.
			Assert.AreEqual(0, copy["Count"]);
			Assert.AreEqual(0L, (long)copy["Total"], "a long field with no value reads as a long 0");
			Assert.AreEqual(0, DbmapFactory.GetChangeArea(old, copy).Count);

			copy["Count"] = 5;
			// GetChangeArea lists only keys whose values differ, taking the value from the second
			// map.
			IDictionary change = DbmapFactory.GetChangeArea(old, copy);
			Assert.AreEqual(1, change.Count);
			Assert.AreEqual(5, change["Count"]);

			SampleMap empty = new SampleMap();
			empty["Name"] = null;
			// A null on the first map against a on the second counts as a change.
			Assert.AreEqual("a", DbmapFactory.GetChangeArea(empty, old)["Name"]);
		}
	}

	[TestFixture]
	public class CommonTest
	{
		[Test]
		public void DropListTableTakesDictionaryListAndNulls()
		{
			DropListTableFactory factory = new DropListTableFactory();
			Hashtable ht = new Hashtable();
			ht["v1"] = "t1";
			// A Hashtable entry gives Value from the key and Text from the value; a list item
			// gives the Text, and Add(null, null) gives an empty Value.
			factory.Add(ht);
			factory.Add(new ArrayList { "same" });
			factory.Add(null, null);
			DataTable dt = factory.GetDataTable();
			Assert.AreEqual(3, dt.Rows.Count);
			Assert.AreEqual("t1", dt.Rows[0]["Text"]);
			Assert.AreEqual("v1", dt.Rows[0]["Value"]);
			Assert.AreEqual("same", dt.Rows[1]["Text"]);
			Assert.AreEqual("", dt.Rows[2]["Value"]);
			// GetDataTable empties the factory, so a second call returns no rows.
			Assert.AreEqual(0, factory.GetDataTable().Rows.Count);
		}

		[Test]
		public void RegParseReadsGb2312FilesOfAFolderTree()
		{
			string dir = Path.Combine(Path.GetTempPath(), "regparse" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			Encoding gb = Encoding.GetEncoding("GB2312");
			File.WriteAllText(Path.Combine(dir, "a.txt"), "联系 A@Example.com 和 b@example.com\r\n\r\n再次 a@example.com", gb);
			File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "邮箱：c@example.com", gb);
			RegParse parse = new RegParse();
			string regex = @"(?<mail>[\w.]+@[\w.]+)";

			IList list = parse.ParseDirectory(dir, regex, "mail");
			CollectionAssert.AreEquivalent(new[] { "a@example.com", "b@example.com", "c@example.com" }, list);

			string outFile = Path.Combine(dir, "out.txt");
			parse.WriteDesData(outFile, new ArrayList { "甲", " 甲 ", "乙" });
			// Read back, values are trimmed and duplicates dropped, so 甲 appears once.
			CollectionAssert.AreEqual(new[] { "甲", "乙" }, parse.RoadDesData(outFile));
			Assert.AreEqual(0, parse.ParseFile(Path.Combine(dir, "none.txt"), regex, "mail").Count);
			Directory.Delete(dir, true);
		}

		[Test, Timeout(30000)]
		public void ExecRunsACommandAndKeepsTheError()
		{
			Exec exec = new Exec();
			Assert.AreEqual("hello\n", exec.Execute("echo", "hello"));
			// Counts this process's open descriptors on Linux; 20 more runs must add fewer than
			// 10, so each run's pipes are closed.
			int open = Directory.GetFiles("/proc/self/fd").Length;
			for (int i = 0; i < 20; i++)
				exec.Execute("echo", "hello");
			Assert.Less(Directory.GetFiles("/proc/self/fd").Length, open + 10, "each run releases its pipes");
			// An unknown command gives null with the reason in ErrMessage.
			Assert.IsNull(exec.Execute("no-such-command-here", ""));
			Assert.IsNotEmpty(exec.ErrMessage);

			exec = new Exec();
			// The one-argument form runs its text through cmd.exe, not yet on PATH.
			Assert.IsNull(exec.Execute("echo hello"), "no cmd.exe here");
			Assert.IsNotEmpty(exec.ErrMessage);
			// a shell under the name cmd.exe: the command runs from its input, as in cmd.exe
			string dir = Path.Combine(Path.GetTempPath(), "cmd" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// Links /bin/sh as cmd.exe in a new folder put first on PATH; the finally block
			// restores PATH.
			System.Diagnostics.Process.Start("ln", "-s /bin/sh " + Path.Combine(dir, "cmd.exe")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
			try
			{
				// 200000 bytes go to the error output before done is echoed, so the run can only
				// finish if error output is drained while standard output is read.
				StringAssert.EndsWith("done\n", exec.Execute("head -c 200000 /dev/zero >&2; echo done"), "a command that writes much to its error output");
				open = Directory.GetFiles("/proc/self/fd").Length;
				for (int i = 0; i < 20; i++)
					exec.Execute("echo hello");
				Assert.Less(Directory.GetFiles("/proc/self/fd").Length, open + 10, "each run through cmd.exe releases its pipes");
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(dir, true);
			}
		}
	}

	[TestFixture]
	public class MailAndXmlTest
	{
		/// <summary>
		/// The Guid in the subject lets the stored copy be found among other files in SMTP_MAILDIR.
		/// </summary>
		private static SmtpMail NewMail(string password)
		{
			SmtpMail mail = new SmtpMail();
			mail.From = "sys@sender.example";
			mail.FromName = "Sender";
			mail.Charset = "GB2312";
			mail.Subject = "unit " + Guid.NewGuid().ToString("N");
			mail.MailServer = "mail.sender.example";
			mail.MailServerUserName = "sys@sender.example";
			mail.MailServerPassword = password;
			mail.AddRecipient("one@recipient.example");
			mail.AddRecipient("two@recipient.example");
			mail.Body = "正文";
			return mail;
		}

		[Test]
		public void TheServerReceivesTheMailOnlyWithTheRightPassword()
		{
			SmtpMail mail = NewMail("<smtp-password>");
			Assert.IsTrue(mail.Send());
			string received = null;
			foreach (string file in Directory.GetFiles(Environment.GetEnvironmentVariable("SMTP_MAILDIR")))
			{
				string text = File.ReadAllText(file);
				if (text.Contains(mail.Subject))
					received = text;
			}
			Assert.IsNotNull(received);
			// The stored file holds the SMTP exchange, one RCPT TO line per recipient.
			StringAssert.Contains("RCPT TO:<one@recipient.example>", received);
			StringAssert.Contains("RCPT TO:<two@recipient.example>", received);
			StringAssert.Contains("gb2312", received.ToLower());
			StringAssert.Contains("text/plain", received);

			Assert.IsFalse(NewMail("wrong").Send());
		}

		[Test]
		public void HostAdminAcceptsTheBuiltChecksumOnly()
		{
			string url = "http://iisadmin.host.example/host/";
			// Takes an id, a key and an action; the server answers 200 for the key pass and 403
			// for another.
			XmlRequestBuilder xrb = new XmlRequestBuilder("7", "pass", "BindDomain");
			xrb.AddDataItem("FtpUser", "sampleftp");
			xrb.AddDataItem("DomainList", "customer.example");
			StringAssert.Contains("<code>200</code>", XmlClient.SendXmlData(url, xrb.XmlString, "GB2312"));

			xrb = new XmlRequestBuilder("7", "other", "BindDomain");
			StringAssert.Contains("<code>403</code>", XmlClient.SendXmlData(url, xrb.XmlString, "GB2312"));
		}
	}

	[TestFixture]
	public class ExampleTest
	{
		[Test]
		public void TheExampleSavesLoadsChangesQueriesAndDeletes()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dbmap" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", Environment.GetEnvironmentVariable("DBMAP_EXAMPLE"));
			start.WorkingDirectory = dir;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			System.Diagnostics.Process example = System.Diagnostics.Process.Start(start);
			// Output is read before WaitForExit so a full pipe cannot stall the child.
			string output = example.StandardOutput.ReadToEnd();
			example.WaitForExit();
			Directory.Delete(dir, true);
			Assert.AreEqual(0, example.ExitCode);
			// The example saves Id=1, raises Hits from 1 to 2, lists both rows, finds one and
			// deletes the first, leaving 1.
			Assert.AreEqual("saved: Id=1\nloaded: first note, Hits=1\nchanged: Hits=2\nlisted: 1 first note, Hits=2\n"
				+ "listed: 2 second note, Hits=5\nfound: second note\ndeleted: Id=1, left 1\n", output);
		}
	}
}
