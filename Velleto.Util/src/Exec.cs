/*
 * Runs external commands and returns their standard output as a string, or returns null after
 * storing the exception message in ErrMessage. The two-argument form starts the given program
 * directly. The one-argument form writes the text to a cmd.exe shell, follows it with exit, and
 * reads output until the shell ends. ErrMessage keeps the last failure and a later success does
 * not clear it.
 */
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
				using Process process = new Process();
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.FileName = CommandFileName;
				process.StartInfo.Arguments = Arguments;
				process.Start();
				using System.IO.StreamReader output = process.StandardOutput;
				return output.ReadToEnd();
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
				p.BeginErrorReadLine();  //错误输出另行读取，以免其缓冲区写满后命令停住
				p.StandardInput.WriteLine(argm);
				p.StandardInput.WriteLine("exit");
				// ReadToEnd returns only once cmd.exe exits, which the exit line written above
				// brings about.
				string str = p.StandardOutput.ReadToEnd();
				p.StandardInput.Close();
				p.StandardOutput.Close();
				p.Close();
				return (str);
			}
			catch ( System.Exception er )
			{
				error = er.Message;
				return null;
			}
		}
	}


}
