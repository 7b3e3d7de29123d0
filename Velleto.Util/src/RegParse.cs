/*
 * Collects distinct lowercase strings captured by a named regex group from text files, walking a
 * directory tree recursively. ParseDirectory parses each file and then each subdirectory.
 * ParseFile reads GB2312 text line by line and passes each trimmed, lowercased, non-empty line to
 * ParseStr. MergeList appends only items not already present, keeping first-seen order.
 * RoadDesData loads such a list one entry per line with trimming, lowercasing and deduplication;
 * WriteDesData overwrites the file with one entry per line.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections;

namespace Velleto.Util.Common
{
	/// <summary>
	/// 数据解析
	/// </summary>
	public class RegParse
	{
		public RegParse()
		{

		}


		public IList ParseDirectory(string directory,string regstr,string key)
		{
			IList list = new ArrayList();
			// A missing directory yields an empty list rather than an error.
			if ( Directory.Exists(directory))
			{
				string[] files = Directory.GetFiles(directory);
				for (int i = 0; i < files.Length;i++)
				{
					IList templist = ParseFile(files[i],regstr,key);
					MergeList(templist,list);
				}

				string[] dirs = Directory.GetDirectories(directory);
				for (int i=0; i < dirs.Length; i++)
					MergeList(ParseDirectory(dirs[i],regstr,key),list);
				
			}
			return list;
		}


		public IList ParseFile(string filesour,string regstr,string key)
		{
			IList result = new ArrayList();
			// A missing file likewise yields an empty list.
			if (!File.Exists(filesour))
				return result;
			StreamReader sr = new StreamReader(filesour, System.Text.Encoding.GetEncoding("Gb2312"));
			string line = null;
			while ((line=sr.ReadLine())!=null)
			{
				line = line.ToLower().Trim();
				if (line.Length == 0)
					continue;
	
				IList list = ParseStr(line,regstr,key);

				MergeList(list,result);				
			}
			sr.Close();
			return result;

		}

		public void MergeList(IList listsrc,IList listdes)
		{
			if (listsrc != null && listsrc.Count > 0)
				for (int i = 0; i < listsrc.Count; i++)
				{
					// Contains is checked against the item's string form, so for string items, as
					// ParseStr produces, duplicates are skipped.
					if (!listdes.Contains(listsrc[i].ToString()))
						listdes.Add(listsrc[i]);
				}

		}

		/// <summary>
		/// 按模式解析
		/// </summary>
		public IList ParseStr(string strline,string regex,string key)
		{
			IList result = new ArrayList();

			Regex r=new Regex(regex,RegexOptions.IgnoreCase | RegexOptions.Compiled);

			Match m;
			string tempstr="";

			for (m=r.Match(strline);m.Success;m=m.NextMatch())
			{
				// A match where the named group took no part yields an empty string, which is then
				// kept once like any other value.
				tempstr = m.Groups[key].Value.Trim().ToLower();
				if (!result.Contains(tempstr))
					result.Add(tempstr);
				
			}
			return result;
		}


		public IList RoadDesData(string fileout)
		{
			IList result = new ArrayList();
			if (!File.Exists(fileout))
				return result;
			StreamReader sr = new StreamReader(fileout, System.Text.Encoding.GetEncoding("Gb2312"));
			string line = "";
			while ((line=sr.ReadLine())!=null)
			{
				line = line.Trim().ToLower();
				if (line.Length > 0 && !result.Contains(line))
					result.Add(line);
			}
			sr.Close();
			return result;
		}
		public void WriteDesData(string fileout,IList list)
		{
			StreamWriter sw = new StreamWriter(fileout,false, System.Text.Encoding.GetEncoding("Gb2312"));
			IEnumerator e=list.GetEnumerator();
			while (e.MoveNext())
				sw.WriteLine(e.Current.ToString());

			sw.Close();
		}
	}
}
