/*
 * Wraps a response stream as a filter. It replaces {#Name#} placeholders with values from a
 * Hashtable and prefixes "skinsrc" with the current skin's path. The constructor adds standard
 * site values to the caller's table and picks Big5 or GB2312 from Session["Lang"]. Write processes
 * bytes only up to the last '>' and carries the rest over. Flush sends an empty write that pushes
 * out whatever remains.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using Velleto.Common;
using Velleto.Db;

namespace SiteBuilder.Web
{
	public class ResponseFilter: Stream
	{
        /// <summary>
        /// Response原始数据流
        /// </summary>
	    Stream m_Stream;

        /// <summary>
        /// 使用的语言
        /// </summary>
        string _strLang;

        /// <summary>
        /// 页面位置
        /// </summary>
        long m_nPosition;

        /// <summary>
        /// Used both to decode incoming bytes and to re-encode the result, so output keeps the
        /// input's charset.
        /// </summary>
        Encoding _encoding;

        /// <summary>
        /// 替换变量的Hashtable
        /// </summary>
        Hashtable _hashTableVariable;

        /// <summary>
        /// 上次写入留下未处理的数据（最后一个 '>' 之后的部分）
        /// </summary>
        MemoryStream m_Rest = new MemoryStream();

        /// <summary>
        /// The caller's Hashtable is kept and modified, and the standard keys overwrite any caller
        /// values with the same names. A current HttpContext with session state is required.
        /// </summary>
        public ResponseFilter(Stream InputStream, Hashtable NameValueCollection)
		{
            HttpSessionState Session = HttpContext.Current.Session;
            HttpRequest Request = HttpContext.Current.Request;

            DataReaderEx _siteInfo = Common.GetSiteInfo();

            _hashTableVariable = NameValueCollection;
			m_Stream = InputStream; 

            string encoding = "gb2312";
            // Appending "" makes a null session entry compare as "", which falls through to
            // GB2312.
            if (Session["Lang"] + "" == "big5")
            {
                _strLang = "zh_tw"; 
                encoding = "big5";
            }
            else
            {
                _strLang = "zh_cn";				
                encoding = "gb2312";
            }

            _encoding = Encoding.GetEncoding(encoding);
			
            _hashTableVariable["SiteName"] = _siteInfo.GetString("SiteName");
            _hashTableVariable["CharSet"] = encoding;
			_hashTableVariable["MetaKey"] = _siteInfo.GetString("Keyword");
			_hashTableVariable["MetaCon"] = _siteInfo.GetString("Keyword");
            _hashTableVariable["LangName"] = _strLang;
            _hashTableVariable["SiteHttp"] = "http://" + Request.ServerVariables["HTTP_HOST"] + "/";
			_hashTableVariable["Company"] = _siteInfo.GetString("Company");
			_hashTableVariable["Address"] = _siteInfo.GetString("Address");
			_hashTableVariable["Tel"] = _siteInfo.GetString("Tel");
			_hashTableVariable["Email"] = _siteInfo.GetString("SmtpMail");
			_hashTableVariable["PostCode"] = _siteInfo.GetString("PostCode");
            
		}


		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override void Close()
		{
			m_Stream.Close();
		}

		public override void Flush()
		{
            //写空数据时处理留下的全部数据
            Write(new byte[0], 0, 0);
			// The empty Write above takes the count == 0 branch, which emits every buffered byte
			// before the inner stream is flushed.
			m_Stream.Flush();
		}

		public override long Length
		{
			get { return 0; }
		}

		public override long Position
		{
			get { return m_nPosition; }
			set { m_nPosition = value; }
		}

		public override long Seek(long offset, SeekOrigin origin)
		{	
			return m_Stream.Seek(offset,origin);
		}

		public override void SetLength(long length)
		{
			m_Stream.SetLength(length);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return m_Stream.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
            // The pattern matches "{#", optional spaces, a name without '#' or '}', then "#}".
            // Group 1 is trimmed, so "{# SiteName #}" looks up "SiteName".
            string pattern = @"\{#\s*([^#\}]+)#\}";

            //接上上次留下的数据，只处理到最后一个 '>'，以免截断双字节字符和变量，其余留到下次
            m_Rest.Write(buffer, offset, count);
            // ToArray returns everything buffered so far, including bytes held over from earlier
            // calls.
            buffer = m_Rest.ToArray();
            // With buffered "<p>a</p>hel", count becomes 8 and "hel" is kept. If no '>' is
            // present, LastIndexOf gives -1, so count is 0 and everything waits for the next write
            // or Flush.
            count = count == 0 ? buffer.Length : Array.LastIndexOf(buffer, (byte)'>') + 1;
            // The remainder goes into a fresh stream, and that stream becomes the carry-over for
            // the next call.
            m_Rest = new MemoryStream();
            m_Rest.Write(buffer, count, buffer.Length - count);

            string strHtml = _encoding.GetString(buffer, 0, count);

            Regex regExp = new Regex(pattern);

            MatchCollection match = regExp.Matches(strHtml);

            if (match.Count > 0)
            {
                for (int i = 0; i < match.Count; i++)
                {
                    if (match[i].Success)
                    {
                        string strFind = match[i].Groups[0].ToString().Trim();
                        string strVar = match[i].Groups[1].ToString().Trim();
                        // Replace substitutes every occurrence of the matched text. An unknown key
                        // yields "", because null + "" is "".
                        strHtml = strHtml.Replace(strFind, _hashTableVariable[strVar] + "");
                    }
                }
            }

            // Every "skinsrc" anywhere in the chunk is rewritten, e.g. "skinsrc/a.gif" becomes
            // "/skin/{skin}/skinsrc/a.gif". Common.GetSkin is called on each write.
            strHtml = strHtml.Replace("skinsrc", "/skin/" + Common.GetSkin() + "/skinsrc");

            byte[] data = _encoding.GetBytes(strHtml); 
            // A chunk that produces no bytes, such as one fully held back, writes nothing to the
            // inner stream.
            if (data.Length > 0) m_Stream.Write(data, 0, data.Length);			
		}
	}
}
