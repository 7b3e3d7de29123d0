/*
 * Builds HTML paging links for the current web request. GetPageList(string) derives the page count
 * from RecordCount and PageSize, gathers every query-string and form value except the page
 * variable and view state into a URL-encoded parameter string, and passes it to the WAP or
 * standard builder depending on IsWap. Both builders show a window of up to PageNum page numbers
 * around CurPage, with arrows to the neighbouring windows. The standard builder also returns a
 * second string with first, previous, next and last links and a jump-to-page box.
 */
using System;
using System.Web;
namespace Velleto.Db
{
	public class Pager
	{

		/// <summary>
		/// Defaults: 50 records per page and up to 20 page numbers per window.
		/// </summary>
		int _PageSize = 50;
		int _PageNum = 20;
		string _PageVarName = "page";

		/// <summary>
		/// Set only by GetPageList(string), so PageCount reads 0 until that has run.
		/// </summary>
		int _PageCount = 0;
		int _CurPage = 1;
		int _RecordCount = 0;

		bool _IsWap = false;



		public int PageSize
		{ 
			get { return _PageSize; }
			set { _PageSize = value;}
		}

		public int PageNum
		{
			get { return _PageNum; }
			set { _PageNum = value; }
		}

		public string PageVarName
		{
			get { return _PageVarName; }
			set { _PageVarName = value; }
		}

		public int PageCount
		{
			get { return _PageCount; }
		}
        
		public int CurPage
		{
			get { return _CurPage; }
			set { _CurPage= value; }
		}

		public int RecordCount
		{
			get { return _RecordCount; }
			set { _RecordCount = value; }
		}

		public bool IsWap
		{
			get { return _IsWap; }
			set { _IsWap = value; }
		}
		public Pager()
		{
		}

		public Pager(int PageSize,int PageNum,int CurPage,int RecordCount,string PageVarName)
		{
			_PageSize = PageSize;
			_PageNum = PageNum;
			_CurPage = CurPage;
			_RecordCount = RecordCount;
			_PageVarName = PageVarName;
		}
		public string[] GetPageList()
		{
			// Uses the request's file path without its query string; the query is rebuilt from the
			// collected parameters.
			string strUrl = HttpContext.Current.Request.FilePath ;
			return GetPageList(strUrl);
		}

		public string[] GetPageList(string Url)
		{

			// Rounds up, so 101 records at 50 per page gives 3 pages and 0 records gives 0. A
			// PageSize of 0 yields infinity, and Convert.ToInt32 then throws OverflowException.
			_PageCount = System.Convert.ToInt32(Math.Ceiling ((Double)_RecordCount / (Double)_PageSize ));

			return GetPageList(Url,_PageVarName,_PageNum,_PageCount,_CurPage);
		}

		/// <summary>
		/// Query-string keys come before form keys, and a name present in both appears twice. Null
		/// keys and __VIEWSTATE are skipped, and the page variable is left out so each link can set
		/// its own.
		/// </summary>
		private string[] GetPageList(string Url,string PageVarName,int PageNum,int PageCount,int CurPage)
		{
			string Parameters = "";
			System.Text.Encoding enc = HttpContext.Current.Request.ContentEncoding;

			System.Web.HttpRequest req = HttpContext.Current.Request;
			foreach (string key in req.QueryString.Keys)
			{
				if (key == "__VIEWSTATE") continue;
				if (key != PageVarName && key != null)
				{
					Parameters += HttpUtility.UrlEncode(key, enc) + "=" + HttpUtility.UrlEncode(req.QueryString[key] ,enc) + "&";
				}
			}

			foreach (string key in req.Form.Keys)
			{
				if (key == "__VIEWSTATE") continue;
				if (key != PageVarName && key != null)
				{
					Parameters += HttpUtility.UrlEncode(key, enc) + "=" + HttpUtility.UrlEncode(req.Form[key], enc) + "&";
				}
			}
			// Collapses doubled separators, then trims the trailing one, so "a=1&b=2&" becomes
			// "a=1&b=2".
			Parameters = Parameters.Replace("&&", "&");
			if (Parameters.EndsWith("&"))
			{ 
				Parameters = Parameters.Substring(0,Parameters.Length -1);
			}
			if (_IsWap)
			{
				return GetWapPageList(Url, PageVarName, PageNum, PageCount, CurPage,Parameters);
			}
			return GetPageList(Url,PageVarName,PageNum,PageCount,CurPage,Parameters);
		}

        /// <summary>
        /// Uses the same window logic as the standard builder but returns a single string, marks
        /// the current page in bold and uses text arrows.
        /// </summary>
        public string[] GetWapPageList(string Url, string PageVarName, int PageNum, int PageCount, int CurPage, string Parameters)
        {
            string strList = "";
            double d = Math.Floor(CurPage / (double)PageNum);
            int cpp = Convert.ToInt32(d);
            int MinNum = 0;
            int MaxNum = 0;
            int PreCount = 0;
            int LastCount = 0;

            // Finds the first number of the window holding CurPage. With PageNum 10, CurPage 5
            // gives MinNum 1 and CurPage 15 gives cpp 1 and MinNum 11. CurPage 20 is an exact
            // multiple, so MinNum is 20 - 9 = 11, which keeps page 20 at the end of 11–20.
            if (cpp == 0 && CurPage < PageNum)
            {
                MinNum = 1;
            }
            else if (CurPage % PageNum == 0 && CurPage >= PageNum)
            {
                MinNum = CurPage - (PageNum - 1);
            }
            else
            {
                MinNum = cpp * PageNum + 1;
            }

            MaxNum = MinNum + (PageNum - 1);

            // With 23 pages the window 21–30 is cut to 21–23; with 0 pages MaxNum is 0 and no
            // numbers are emitted.
            if (MaxNum > PageCount)
            {
                MaxNum = PageCount;
            }

            if (Parameters == null || Parameters.Length == 0)
            {
                Parameters = "";
            }
            else
            {
                Parameters = "&" + Parameters;
            }
            // Ampersands are escaped so the links are valid in WAP markup.
            Parameters = Parameters.Replace("&", "&amp;");
            //添加头部“<-”
            if (MinNum > PageNum)
            {
                // The back arrow appears only from the second window on and points to the page
                // just before it, so MinNum 11 links to page 10.
                PreCount = MinNum - 1;
                strList = strList + "<a href='" + Url + "?" + PageVarName + "=" + PreCount + Parameters + "'>&lt;-</a>&nbsp;";
            }
            //添加数字，不需要超链接的地方添加""
            for (int i = MinNum; i <= MaxNum; i++)
            {
                if (i == CurPage)
                {
                     strList = strList + "<b>"+ i.ToString() + "</b>&nbsp;";
                }
                else
                {
                    strList = strList + "<a href='" + Url + "?" + PageVarName + "=" + i.ToString() + Parameters + "'>" + i.ToString() + "</a>&nbsp;";
                }
            }
            //添加尾部“->”
            if (MinNum + PageNum - 1 < PageCount)
            {
                // The forward arrow appears when a full window would end before PageCount and
                // points to the page after the shown ones, so window 11–20 of 23 pages links to
                // 21.
                LastCount = MaxNum + 1;
                strList = strList + "<a href='" + Url + "?" + PageVarName + "=" + LastCount.ToString() + Parameters + "'>-&gt;</a></a>&nbsp;";
            }

            string[] ReturnValue = new string[1];
            ReturnValue[0] = strList;
            return ReturnValue;
        }

		/// <summary>
		/// Element [0] holds the label, an optional back arrow, numbered links with CurPage in red
		/// and an optional forward arrow. Element [1] holds first, previous, next and last links
		/// plus a jump box. A leading &amp; is added to Parameters here.
		/// </summary>
		public string[] GetPageList(string Url,string PageVarName,int PageNum,int PageCount,int CurPage,string Parameters)
		{
			string strList = SiteBuilder.Web.Common.lg("paging")+":";
			double d = Math.Floor(CurPage/(double)PageNum); 
			int cpp = Convert.ToInt32(d);
			int MinNum = 0;
			int MaxNum = 0;
			int PreCount = 0;
			int LastCount = 0;

            // The window start is computed exactly as in GetWapPageList.
            if (cpp == 0 && CurPage < PageNum)
			{
				MinNum =1;
			}
            else if (CurPage % PageNum == 0 && CurPage >= PageNum)
			{
				MinNum = CurPage - (PageNum - 1);
			}
			else
			{ 
				MinNum = cpp * PageNum + 1;
			}

			MaxNum = MinNum + (PageNum -1);


			if (MaxNum > PageCount)
			{
				MaxNum = PageCount;
			}

            if (Parameters == null || Parameters.Length == 0)
            { 
                Parameters = "";
            }
            else
            {
                Parameters = "&"+ Parameters;
            }
			//添加头部“<-”
			if (MinNum > PageNum)
			{
				PreCount = MinNum -1;
                strList = strList + "<a href='" + Url + "?" + PageVarName + "=" + PreCount + Parameters + "'><font face='webdings'>7</font></a>&nbsp;";
			}
			//添加数字，不需要超链接的地方添加""
            for (int i = MinNum; i <= MaxNum; i++)
            {
                if (i == CurPage)
                {
                    strList = strList + "<font color='red'>" + i.ToString() + "</font>&nbsp;";
                }
                else
                {
                    strList = strList + "<a href='" + Url + "?" + PageVarName + "=" + i.ToString() + Parameters + "'>" + i.ToString() + "</a>&nbsp;";
                }
            }
			//添加尾部“->”
			if (MinNum+PageNum-1 < PageCount)
			{
				LastCount = MaxNum + 1;
                strList = strList + "<a href='" + Url + "?" + PageVarName + "=" + LastCount.ToString() + Parameters + "'><font face='webdings'>8</font></a></a>&nbsp;";
			}
			
			// The first-page link is always present, while previous and next become unlinked
			// glyphs on the first and last pages.
			string strPrePageUrl = "<a href='" + Url + "?" + PageVarName + "=1" + Parameters + "'><font face='webdings'>7</font></a>&nbsp;";
			if (CurPage > 1)
			{
                strPrePageUrl = strPrePageUrl + "<a href='" + Url + "?" + PageVarName + "=" + (CurPage - 1).ToString() + Parameters + "'><font face='webdings'>3</font></a>&nbsp;";
			}
			else
			{
                strPrePageUrl = strPrePageUrl + "<font face='webdings'>3</font>&nbsp;";
			}

			// With PageCount 0, CurPage 1 is not below it, so next stays unlinked and the
			// last-page link points to page 0.
			if (CurPage < PageCount)
			{
                strPrePageUrl = strPrePageUrl + "<a href='" + Url + "?" + PageVarName + "=" + (CurPage + 1).ToString() + Parameters + "'><font face='webdings'>4</font></a>&nbsp;";
			}
			else
			{
                strPrePageUrl = strPrePageUrl + "<font face='webdings'>4</font>&nbsp;";
			}

            strPrePageUrl = strPrePageUrl + "<a href='" + Url + "?" + PageVarName + "=" + PageCount + Parameters + "'><font face='webdings'>8</font></a>";
            // Pressing Enter (keyCode 13) in the box navigates to the typed page number with the
            // same parameters; returning false cancels the key's default action.
            strPrePageUrl = strPrePageUrl + "  转到第 <input size='4' name='" + PageVarName + "' style='border:1px solid #CECECE;width:40px' onkeypress=\"if(event.keyCode==13){var url = '" + Url + "?" + PageVarName + "=' + this.value + '" + Parameters + "';window.location=url;return false;}\"> 页";
			string[] ReturnValue = new string[2];
			ReturnValue[0] = strList;
            ReturnValue[1] = strPrePageUrl;
			return ReturnValue;
		}
	}
}
