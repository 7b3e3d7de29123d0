/*
 * Lays out a row of sub-containers. It parses Param_SubContainer into one table per container and
 * renders each container's nested modules through the data adapter. It then renders its own
 * template with the resulting list. One parser context serves both the inner renders and the outer
 * one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using Velleto.Db;
using SiteBuilder.Web;

namespace SiteBuilder.Modules
{
	/// <summary>
	/// 行列容器
	/// </summary>
	public class ModuleContainer : ModuleAbstract
    {
        #region 自定义模板变量
		/// <summary>
		/// 列数
		/// </summary>
		public int Param_Columns
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Columns"]); }
			set { this.ModuleInfo["Param_Columns"] = value; }
		}
		
		/// <summary>
		/// 排列方式
		/// </summary>
		public int Param_Type
		{
			get { return Convert.ToInt32("0" + this.ModuleInfo["Param_Type"]); }
			set { this.ModuleInfo["Param_Type"] = value; }
		}
		
		/// <summary>
		/// 子容器配置
		/// </summary>
		public string Param_SubContainer
		{
            get { return this.ModuleInfo["Param_SubContainer"] + ""; }
			set { this.ModuleInfo["Param_SubContainer"] = value; }
		}
		#endregion
		
		#region 构造函数
		/// <summary>
		/// 构造函数
		/// </summary>
		public ModuleContainer()	:	base()
		{
		}
		
		/// <summary>
		/// 构造函数（动态初始化时将被执行）
		/// </summary>
		public ModuleContainer(DbLib db, int ModuleID)	:	base()
		{
			this.Load(db, ModuleID);
		}

		/// <summary>
		/// 构造函数，从数据库中指定的一行中读取数据（静态初始化时将被执行）
		/// </summary>
		public ModuleContainer(DataRow moduleinfo)	:	base()
		{
			this.Init(moduleinfo);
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
			ctx.Set("ModuleID", ModuleID);	// 模块ID
			ctx.Set("Param_Columns", Param_Columns);
			ctx.Set("Param_Type", Param_Type);
			// 获取子容器配置的HashTable
            List<Hashtable> raws = new List<Hashtable>();
            string SubContainer = Param_SubContainer;
            // The configuration is split on '&' into containers and each container on ',' into
            // name:value pairs, divided at the first colon. For example, "width:200,x:1&width:300"
            // gives two tables. Every pair must contain a colon, or Substring gets -1 and throws.
            // A name repeated within one container makes Hashtable.Add throw.
            foreach (string raw in SubContainer.Split('&'))
            {
                Hashtable ht = new Hashtable();
                foreach (string i in raw.Split(','))
                {
                    int split_index = i.IndexOf(":");
                    string name = i.Substring(0, split_index);
                    string value = i.Substring(split_index + 1);
                    ht.Add(name, value);
                }
                raws.Add(ht);
            }

			List<Hashtable> tmps = new List<Hashtable>();
			for(int i=0; i<raws.Count; i++)
			{
				Hashtable raw=raws[i];
				Hashtable tmp=new Hashtable();
				// Each container's modules are looked up by a key made from this module's ID and a
				// 1-based position. For ModuleID 7, the second container asks for "Sub_7_2". The
				// same number is stored as loaderid below.
				string content="$[DataAdapter.GetModulesHtml(\"Sub_"+ModuleID+"_"+(i+1).ToString()+"\",0)]";
				string html=this.RenderAct(ctx,content);
				tmp.Add("Sub_Modules",html);
				tmp.Add("loaderid",(i+1).ToString());
				// A container with no width pair yields null here, because a Hashtable lookup of a
				// missing key returns null.
				tmp.Add("width",raw["width"]);
				tmps.Add(tmp);
			}

            ctx.Set("Containers", tmps);

            return this.RenderAct(ctx, tpldata);
		}
		#endregion
    }
}
