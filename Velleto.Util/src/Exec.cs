using System;
using System.Diagnostics;

namespace Velleto.Util
{
	public class Exec
	{
		public Exec()
		{
		}

		private string error = "";
		public string ErrMessage
		{
			get
			{
				return error;
			}
		}

		public string Execute(string CommandFileName,string Arguments)
		{
			try
			{
				Process process = new Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.FileName = CommandFileName;
				process.StartInfo.Arguments = Arguments;
				process.Start();
				return process.StandardOutput.ReadToEnd();
			}
			catch ( System.Exception er )
			{
				error = er.Message;
				return null;
			}
		}

		public string Execute(string argm)
		{
			Process p = new Process();
			p.StartInfo.FileName = "cmd.exe";
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardInput = true;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.CreateNoWindow = true;
			try 
			{
				p.Start();  //使用Process执行Dos命令。
				p.StandardInput.WriteLine(argm);
				p.StandardInput.WriteLine("exit");
				string str = p.StandardOutput.ReadToEnd();
				p.Close();
				return (str);
			}
			catch { return null;  } 
		}
	}


}
