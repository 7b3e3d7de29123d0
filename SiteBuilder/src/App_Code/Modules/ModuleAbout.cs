/*
 * Exposes eight integer IDs kept in this module's ModuleInfo entries and hands them to a template,
 * along with the visitor's login state. An instance is created empty, from a database ID through
 * Load, or from a DataRow through Init. Render then takes the shared context from
 * SetPublicTplVars, adds this module's values and passes the template to RenderAct. Each getter
 * reads its entry under the same key name that the template later uses, so a key renamed on one
 * side must be renamed on the other.
 */
using System;
using System.Web;
using System.Data;
using Velleto.Db;
using SiteBuilder.Web;

namespace SiteBuilder.Modules
{
	/// <summary>
	/// 关于我们
	/// </summary>
	public class ModuleAbout : ModuleAbstract
	{
		#region 自定义模板变量
		/// <summary>
		/// 公司简介ID
		/// </summary>
		public int Param_Intro
		{
			// The "0" prefix lets a missing or empty entry parse as 0 instead of failing. An empty
			// value gives "0" and so 0, while a stored 12 gives "012" and so 12. The other ID
			// getters below follow the same rule.
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Intro"]); }
			set { this.ModuleInfo["Param_Intro"] = value; }
		}
		
		/// <summary>
		/// 联系我们ID
		/// </summary>
		public int Param_Contact
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Contact"]); }
			set { this.ModuleInfo["Param_Contact"] = value; }
		}
		
		/// <summary>
		/// 企业文化ID
		/// </summary>
		public int Param_Culture
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Culture"]); }
			set { this.ModuleInfo["Param_Culture"] = value; }
		}
		
		/// <summary>
		/// 企业发展ID
		/// </summary>
		public int Param_Growth
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Growth"]); }
			set { this.ModuleInfo["Param_Growth"] = value; }
		}
		
		/// <summary>
		/// 资质展示ID
		/// </summary>
		public int Param_Qualification
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Qualification"]); }
			set { this.ModuleInfo["Param_Qualification"] = value; }
		}
		
		/// <summary>
		/// 证书展示ID
		/// </summary>
		public int Param_Certificate
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Certificate"]); }
			set { this.ModuleInfo["Param_Certificate"] = value; }
		}
		
		/// <summary>
		/// 人才招聘ID
		/// </summary>
		public int Param_Jobs
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Jobs"]); }
			set { this.ModuleInfo["Param_Jobs"] = value; }
		}
		
		/// <summary>
		/// 友情链接ID
		/// </summary>
		public int Param_Link
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Link"]); }
			set { this.ModuleInfo["Param_Link"] = value; }
		}
		
		#endregion
		
		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public ModuleAbout()	:	base()
		{
		}
		
		/// <summary>
		/// 构造函数（动态初始化时将被执行）
		/// </summary>
		public ModuleAbout(DbLib db, int ModleID)	:	base()
		{
			this.Load(db, ModleID);
		}

		/// <summary>
		/// 构造函数，从数据库中指定的一行中读取数据（静态初始化时将被执行）
		/// </summary>
		public ModuleAbout(DataRow modleInfo)	:	base()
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
			// Login is judged only by whether the session holds a WebUserID, so this needs a live
			// HttpContext with session state.
			ctx.Set("IsLogined", HttpContext.Current.Session["WebUserID"] != null);
			// Appending an empty string turns a missing user name into "" rather than null for the
			// template.
			ctx.Set("WebUserName", HttpContext.Current.Session["WebUserName"] + "");
			// 设置模块参数
			ctx.Set("Param_Intro", Param_Intro);
			ctx.Set("Param_Contact", Param_Contact);
			ctx.Set("Param_Culture", Param_Culture);
			ctx.Set("Param_Growth", Param_Growth);
			ctx.Set("Param_Qualification", Param_Qualification);
			ctx.Set("Param_Certificate", Param_Certificate);
			ctx.Set("Param_Jobs", Param_Jobs);
			ctx.Set("Param_Link", Param_Link);
			
			// RenderAct runs only after every value is set, because the template reads them from
			// this same context.
			return this.RenderAct(ctx, tpldata);
		}
		#endregion
	}
}
