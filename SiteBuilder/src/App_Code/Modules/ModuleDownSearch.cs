/*
 * Renders a download search box whose options come only from ModuleInfo: whether to offer a class
 * choice and which display mode to use. The module loads no data of its own.
 */
using System;
using System.Data;
using System.Web;
using Activa.LazyParser;
using SiteBuilder.Web;
using SiteBuilder.Modules;
using Velleto;
using Velleto.Db;

namespace SiteBuilder.Modules
{
	/// <summary>
	/// DownSearch 下载搜寻
	/// </summary>
    public class ModuleDownSearch : ModuleAbstract
    {
        #region 自定义模板变量
		/// <summary>
		/// 选择分类
		/// </summary>
		public int Param_ShowClass
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowClass"]); }
			set { this.ModuleInfo["Param_ShowClass"] = value; }
		}
		
		/// <summary>
		/// 显示样式
		/// </summary>
		public int Param_ShowMode
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowMode"]); }
			set { this.ModuleInfo["Param_ShowMode"] = value; }
		}
		#endregion
		
		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public ModuleDownSearch()	:	base()
		{
		}
		
		/// <summary>
		/// 构造函数（动态初始化时将被执行）
		/// </summary>
		public ModuleDownSearch(DbLib db, int ModleID)	:	base()
		{
			this.Load(db, ModleID);
		}

		/// <summary>
		/// 构造函数，从数据库中指定的一行中读取数据（静态初始化时将被执行）
		/// </summary>
		public ModuleDownSearch(DataRow modleInfo)	:	base()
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
			Activa.LazyParser.ParserContext ctx = this.SetPublicTplVars(dataAdapter);
			
			ctx.AddType("Common", typeof(Common));
			// Any positive value enables the class choice; an unset entry reads as 0 and disables
			// it.
			ctx.Set("Param_ShowClass", Param_ShowClass > 0);
			ctx.Set("Param_ShowMode", Param_ShowMode);
			// A positive ShowMode sets CssFloat to "left"; mode 0 or an unset entry gives an empty
			// string.
			ctx.Set("CssFloat", Param_ShowMode > 0 ? "left" : "");

			return this.RenderAct(ctx, tpldata);
		}
        #endregion
	}
}
