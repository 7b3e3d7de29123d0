using System;
using System.Data;
using Activa.LazyParser;
using Velleto.Db;
using SiteBuilder.Web;
using Velleto.Common;

namespace SiteBuilder.Modules
{
	/// <summary>
	///ModuleMap 显示地图的模块
	/// </summary>
    public class ModuleMap : ModuleAbstract
    {
        /// <summary>
        /// 地图后台ID
        /// </summary>
        public string Param_LocalID
        {
            get
            {
                // Appending "" turns a null or DBNull value into an empty string, and GetMapFrame
                // reads that as no map configured.
                return ModuleInfo["Param_LocalID"] + "";
            }
            set
            {
                ModuleInfo["Param_LocalID"] = value;
            }
        }
        /// <summary>
        /// 宽度
        /// </summary>
        public int Param_Width
        {
            get
            {
                // The "0" prefix makes a missing width read as 0 instead of throwing.
                return Convert.ToInt32("0" + ModuleInfo["Param_Width"]);
            }
            set
            {
                ModuleInfo["Param_Width"] = value;
            }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public int Param_Height
        {
            get
            {
                return Convert.ToInt32("0" + ModuleInfo["Param_Height"]);
            }
            set
            {
                ModuleInfo["Param_Height"] = value;
            }
        }

		/// <summary>
		///构造方法
		/// </summary>
        public ModuleMap()
        {
		}
        /// <summary>
        /// 利用模型ID创建对象
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ModleID"></param>
		public ModuleMap(DbLib db, int ModleID)
		{
            Load(db, ModleID);
		}

        /// <summary>
        /// 利用模型数据创建对象
        /// </summary>
        /// <param name="modleInfo"></param>
        public ModuleMap(DataRow modleInfo)
        {
            Init(modleInfo);
        }

        /// <summary>
        /// With no Param_LocalID, this returns the localized "mark" text; otherwise it returns an
        /// iframe whose size attributes carry the same numbers as the width and height sent in its
        /// query string.
        /// </summary>
        public string GetMapFrame()
        {
            string mapFrame = Common.lg("mark");

            if (Param_LocalID != "")
            {
                mapFrame = "<iframe width='" + Param_Width + "' height='" + Param_Height + "' scrolling='no' border='0' frameborder='0' src='http://searchbox.mapbar.com/publish/template/template1010/index.jsp?CID=rendarel&tid=tid1010&nid=" + Param_LocalID + "&width=" + Param_Width + "&height=" + Param_Height + "&control=2&infopoi=1&infoname=1&zoom=10&showSearchDiv=1'></iframe>";
            }
            return mapFrame;
        }
        /// <summary>
        /// 渲染方法，将模板与数据融合起来
        /// </summary>
        /// <param name="tpldata">模板</param>
        /// <param name="dataAdapter">数据适配器</param>
        /// <returns></returns>
        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            ParserContext ctx = SetPublicTplVars(dataAdapter);
            ctx.AddType("Common", typeof(Common));
            // MapStr holds finished HTML, and the template outputs it as is.
            ctx.Set<string>("MapStr", GetMapFrame());
            return RenderAct(ctx, tpldata);
        }
    }
}
