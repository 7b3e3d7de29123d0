/*
 * Shows the download categories under one class. Render asks the data adapter for the category
 * rows of Param_ClassID, then puts them and the display settings into the shared template context
 * before rendering. The per-row counts are clamped so the template never receives less than 1, and
 * the show-sub setting is passed as a boolean.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using SiteBuilder.Web;
using Velleto;
using Velleto.Db;

namespace SiteBuilder.Modules
{
	/// <summary>
	/// DownCls 下载列表
	/// </summary>
    public class ModuleDownCls : ModuleAbstract
    {
        #region 自定义模板变量
		/// <summary>
		/// 分类ID
		/// </summary>
		public int Param_ClassID
		{
			// Because of the "0" prefix, a missing or empty entry reads as 0, and that 0 is passed
			// to GetDownloadCls unchanged.
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ClassID"]); }
			set { this.ModuleInfo["Param_ClassID"] = value; }
		}
		
		/// <summary>
		/// 展示子分类
		/// </summary>
		public int Param_ShowSub
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowSub"]); }
			set { this.ModuleInfo["Param_ShowSub"] = value; }
		}
		
		/// <summary>
		/// 子分类展开
		/// </summary>
		public int Param_SubExpend
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_SubExpend"]); }
			set { this.ModuleInfo["Param_SubExpend"] = value; }
		}
		
		/// <summary>
		/// 每行显示条数
		/// </summary>
		public int Param_RepeatNum
		{
			// A result below 1 is raised to 1. An unset entry reads as 0 and becomes 1, while a
			// stored 4 stays 4. The sub-category count below works the same way.
			get { int num=Convert.ToInt32("0"+this.ModuleInfo["Param_RepeatNum"]);if(num<1)num=1;return num; }
			set { this.ModuleInfo["Param_RepeatNum"] = value; }
		}
		
		/// <summary>
		/// 子分类每行显示条数
		/// </summary>
		public int Param_SubRepeatNum
		{
			get { int num=Convert.ToInt32("0"+this.ModuleInfo["Param_SubRepeatNum"]);if(num<1)num=1;return num; }
			set { this.ModuleInfo["Param_SubRepeatNum"] = value; }
		}

		/// <summary>
		/// 超链接打开方式
		/// </summary>
		public string Param_Target
		{
            get { return this.ModuleInfo["Param_Target"] + ""; }
			set { this.ModuleInfo["Param_Target"] = value; }
		}
		#endregion
		
		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public ModuleDownCls()	:	base()
		{
		}
		
		/// <summary>
		/// 构造函数（动态初始化时将被执行）
		/// </summary>
		public ModuleDownCls(DbLib db, int ModleID)	:	base()
		{
			this.Load(db, ModleID);
		}

		/// <summary>
		/// 构造函数，从数据库中指定的一行中读取数据（静态初始化时将被执行）
		/// </summary>
		public ModuleDownCls(DataRow modleInfo)	:	base()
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
			// The category rows are the only data this Render loads itself; every other value
			// comes from ModuleInfo.
			List<DataRow> ClsList=dataAdapter.GetDownloadCls(this.Param_ClassID);

			Activa.LazyParser.ParserContext ctx = this.SetPublicTplVars(dataAdapter);
			
			ctx.AddType("Common", typeof(Common));
			// 设置模块参数
			ctx.Set("ClsList", ClsList);
			ctx.Set("Param_RepeatNum", this.Param_RepeatNum);
			ctx.Set("Param_SubRepeatNum", this.Param_SubRepeatNum);
			// Any positive ShowSub turns sub-categories on; 0 or an unset entry turns them off.
			ctx.Set("Param_ShowSub", this.Param_ShowSub>0);
			ctx.Set("Param_Target", this.Param_Target);

			return this.RenderAct(ctx, tpldata);
		}
        #endregion
    }
}
