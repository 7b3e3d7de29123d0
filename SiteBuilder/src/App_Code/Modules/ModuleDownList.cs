/*
 * Lists one site's downloads a page at a time, optionally limited to one class. Render reads the
 * page number from the request and builds a WHERE clause shared by both queries. It runs a count
 * query for the pager only when paging is on, then fetches the current page of rows and hands the
 * table and settings to the template. The pager and the more-link both point to the same
 * DownList-<class>.aspx address.
 */
using System;
using System.Data;
using System.Web;
using SiteBuilder.Web;
using Velleto;
using Velleto.Db;

namespace SiteBuilder.Modules
{
	/// <summary>
	/// DownList 下载列表
	/// </summary>
	public class ModuleDownList : ModuleAbstract
	{	
		#region 自定义模板变量
		/// <summary>
		/// 分类ID
		/// </summary>
		public int Param_ClassID
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ClassID"]); }
			set { this.ModuleInfo["Param_ClassID"] = value; }
		}
		
		/// <summary>
		/// 每行条数
		/// </summary>
		public int Param_RepeatNum
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_RepeatNum"]); }
			set { this.ModuleInfo["Param_RepeatNum"] = value; }
		}
		
		/// <summary>
		/// 显示条数
		/// </summary>
		public int Param_ShowNum
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowNum"]); }
			set { this.ModuleInfo["Param_ShowNum"] = value; }
		}
		
		/// <summary>
		/// 开启分页
		/// </summary>
		public int Param_ShowPager
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowPager"]); }
			set { this.ModuleInfo["Param_ShowPager"] = value; }
		}
		
		/// <summary>
		/// 显示更多下载链接
		/// </summary>
        public int Param_ShowMoreLink
		{
            get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowMoreLink"]); }
            set { this.ModuleInfo["Param_ShowMoreLink"] = value; }
		}

		/// <summary>
		/// 链接打开方式
		/// </summary>
		public string Param_Target
		{
            get { return this.ModuleInfo["Param_Target"] + ""; }
			set { this.ModuleInfo["Param_Target"] = value; }
		}
		
		/// <summary>
		/// 显示方式/样式
		/// </summary>
		public int Param_ShowType
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowType"]); }
			set { this.ModuleInfo["Param_ShowType"] = value; }
		}
		#endregion
		
		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public ModuleDownList()	:	base()
		{
		}
		
		/// <summary>
		/// 构造函数（动态初始化时将被执行）
		/// </summary>
		public ModuleDownList(DbLib db, int ModleID)	:	base()
		{
			this.Load(db, ModleID);
		}

		/// <summary>
		/// 构造函数，从数据库中指定的一行中读取数据（静态初始化时将被执行）
		/// </summary>
		public ModuleDownList(DataRow modleInfo)	:	base()
		{
			this.Init(modleInfo);
		}
		#endregion
		
		#region 功能方法
		/// <summary>
		/// 渲染模块
		/// </summary>
		/// <param name="tpldata">模板内容</param>
		/// <returns>渲染后的模块 Html</returns>
		public override string Render(string tpldata, SiteDataAdapter dataAdapter)
		{
			// 构造模块Html
			Activa.LazyParser.ParserContext ctx = this.SetPublicTplVars(dataAdapter);
			HttpRequest Request = HttpContext.Current.Request;
			int pageno = 1;
			// TryParse leaves pageno at 0 when the parameter is missing or not a number. That case
			// and any value below 1 are both reset to the first page.
			if (!int.TryParse(Request["PageNo"], out pageno) || pageno < 1) { pageno = 1; }
			int pagesize = this.Param_ShowNum;
			// This is the number of rows to skip: page 3 with Param_ShowNum 10 starts at record
			// 20.
			int StartRcd = (pageno - 1) * pagesize;
			// Every query is limited to this site's rows with Status 1. When a class is set, the
			// condition GetClassSql builds over that class's categories is appended with AND.
			string wherestr = "tbl_Down.SiteID = "+dataAdapter.WebSiteInfo.GetString("SiteID")+" AND Status = 1 ";
			if (this.Param_ClassID > 0) { wherestr = wherestr + " AND " + 
			dataAdapter.GetClassSql(dataAdapter.GetDownloadCls(this.Param_ClassID), this.Param_ClassID); }

			if (this.Param_ShowPager > 0)
			{
				// The count uses the same join and WHERE clause as the data query, so the page
				// total matches the listed rows.
				object o = dataAdapter.DbFactory.ExecuteScalar("select count(1) from tbl_Down " + Common.GetLeftByLang("tbl_Down","DownID","DownID_1")
						 + " where " + wherestr);
				int recordcount = Convert.ToInt32(o);
				// Rounding up makes a partial last page count: 25 records at 10 per page give 3
				// pages.
				int pagecount = (int)Math.Ceiling((double)recordcount / pagesize);
				Pager pg = new Pager();
				string[] pager = pg.GetPageList("DownList-" + this.Param_ClassID + ".aspx", "PageNo", 10, pagecount, pageno, "");
				string pagerinfo = string.Format("<b>{0}</b> " + Common.lg("Article") + "/<b>{1}</b> " + Common.lg("page"), recordcount, pagecount);
				// Pager is set only in this branch, so the template gets no Pager value when
				// paging is off.
				ctx.Set("Pager", pagerinfo + pager[0]);
			}

			// Rows come newest first by DownID, limited to pagesize rows starting at StartRcd.
			DataTable dt = dataAdapter.DbFactory.GetData("select * from tbl_Down "+Common.GetLeftByLang("tbl_Down","DownID","DownID_1")
						 + " where " + wherestr + " order by DownID DESC", StartRcd, pagesize);
			
			string moreurl="DownList-" + this.Param_ClassID + ".aspx";
			
			ctx.AddType("Common", typeof(Common));
			// 设置模块参数
			ctx.Set("DownList", dt);
			ctx.Set("Param_ClassID", Param_ClassID);
			ctx.Set("Param_RepeatNum", Param_RepeatNum);
			ctx.Set("Param_ShowType", Param_ShowType);
			ctx.Set("Param_ShowPager", Param_ShowPager > 0);
			ctx.Set("Param_ShowMoreLink", Param_ShowMoreLink > 0);
			ctx.Set("MoreLinkUrl", moreurl);
			ctx.Set("Param_Target", Param_Target);

			return this.RenderAct(ctx, tpldata);
		}
        #endregion
    }
}
