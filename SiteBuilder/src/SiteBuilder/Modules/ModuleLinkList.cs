/*
 * Renders a friend-link list: Render asks the data adapter for up to Param_ShowNum links of type
 * Param_Type, then passes them to RenderAct together with the per-row count and the more-link
 * settings. The Param_ properties convert ModuleInfo columns to integers, and an empty or null
 * column reads as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Activa.LazyParser;
using Velleto.Db;
using SiteBuilder.Web;

namespace SiteBuilder.Modules
{
    /// <summary>
    /// 链接模块
    /// </summary>
    public class ModuleLinkList : ModuleAbstract
    {
        /// <summary>
        /// 链接类型
        /// </summary>
        public int Param_Type
        {
            get
            {
                // Prefixing '0' lets an empty column parse as 0, but would turn '-2' into '0-2',
                // which Convert.ToInt32 rejects; so a value starting with '-' is converted
                // directly: '5' gives '05' and then 5, while '-2' gives -2.
                if ((ModuleInfo["Param_Type"] + "").StartsWith("-"))
                {
                    return Convert.ToInt32(ModuleInfo["Param_Type"]);
                }
                return Convert.ToInt32("0" + ModuleInfo["Param_Type"]);
            }
            set
            {
                ModuleInfo["Param_Type"] = value;
            }
        }
        /// <summary>
        /// 查看全部链接对应的页面
        /// </summary>
        public int Param_LinkPage
        {
            get
            {
                // The '0' prefix makes an empty or null column read as 0, e.g. '' becomes '0' and
                // '12' becomes '012', which is 12.
                return Convert.ToInt32("0" + ModuleInfo["Param_LinkPage"]);
            }
            set
            {
                ModuleInfo["Param_LinkPage"] = value;
            }
        }
        /// <summary>
        /// 显示数
        /// </summary>
        public int Param_ShowNum
        {
            get
            {
                return Convert.ToInt32("0" + ModuleInfo["Param_ShowNum"]);
            }
            set
            {
                ModuleInfo["Param_ShowNum"] = value;
            }
        }
        /// <summary>
        /// 每行显示数
        /// </summary>
        public int Param_RepeatNum
        {
            get
            {
                return Convert.ToInt32("0" + ModuleInfo["Param_RepeatNum"]);
            }
            set
            {
                ModuleInfo["Param_RepeatNum"] = value;
            }
        }
        /// <summary>
        /// 是否显示更多链接
        /// </summary>
        public int Param_ShowMoreLink
        {
            get
            {
                return Convert.ToInt32("0" + ModuleInfo["Param_ShowMoreLink"]);
            }
            set
            {
                ModuleInfo["Param_ShowMoreLink"] = value;
            }
        }
        /// <summary>
        /// 构造
        /// </summary>
        public ModuleLinkList()
        {
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ModleID"></param>
        public ModuleLinkList(DbLib db, int ModleID)
        {
            Load(db, ModleID);
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="modleInfo"></param>
        public ModuleLinkList(DataRow modleInfo)
        {
            Init(modleInfo);
        }
        /// <summary>
        /// 渲染
        /// </summary>
        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            //获取友情链接
            List<DataRow> links = dataAdapter.GetFriendLink(this.Param_Type, 0, this.Param_ShowNum, null);
            // The links are fetched before the context is built and are handed to the template as
            // a list of rows.
            ParserContext ctx = SetPublicTplVars(dataAdapter);
            ctx.AddType("Common", typeof(Common));
            ctx.Set("LinkList", links);
            ctx.Set("Param_RepeatNum", this.Param_RepeatNum);
            ctx.Set("Param_ShowMoreLink", this.Param_ShowMoreLink);
            // The more-link target is always the fixed page name Link.aspx.
            ctx.Set("MoreLinkUrl", "Link.aspx");
            // Unlike ModuleImage, the template is passed on without trimming.
            return RenderAct(ctx, tpldata);

        }


    }
}
