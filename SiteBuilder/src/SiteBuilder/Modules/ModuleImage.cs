/*
 * Renders an image module: either an image tag or a Flash object built from Param_Src, optionally
 * wrapped in a link, plus an optional default banner file from the current skin folder. The Param_
 * properties read and write columns of the ModuleInfo row and return an empty string for null.
 * Render fills the parser context from SetPublicTplVars with these values and passes it, with the
 * trimmed template, to RenderAct.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Net;
using Activa.LazyParser;
using Velleto.Db;
using Velleto.Common;
using SiteBuilder.Web;

namespace SiteBuilder.Modules
{
	/// <summary>
	///ModuleImage 显示图片的模块
	/// </summary>
	public class ModuleImage : ModuleAbstract
	{
        /// <summary>
        /// 图片地址
        /// </summary>
        public string Param_Src
        {
            get
            {
                // Concatenating with "" turns a null or DBNull column into an empty string, which
                // Render tests against.
                return ModuleInfo["Param_Src"] + "";
            }
            set
            {
                ModuleInfo["Param_Src"] = value;
            }
        }
        /// <summary>
        /// 图片链接地址
        /// </summary>
        public string Param_Url
        {
            get
            {
                return ModuleInfo["Param_Url"] + "";
            }
            set
            {
                ModuleInfo["Param_Url"] = value;
            }
        }
        /// <summary>
        /// 图片链接地址 target 属性值
        /// </summary>
        public string Param_UrlTarget
        {
            get
            {
                return ModuleInfo["Param_UrlTarget"] + "";
            }
            set
            {
                ModuleInfo["Param_UrlTarget"] = value;
            }
        }
        /// <summary>
        /// 扩展属性
        /// </summary>
        public string Param_ExpandAttr
        {
            get
            {
                return ModuleInfo["Param_ExpandAttr"] + "";
            }
            set
            {
                ModuleInfo["Param_ExpandAttr"] = value;
            }
        }
		/// <summary>
		///构造方法
		/// </summary>
		public ModuleImage()
        {
		}
        /// <summary>
        /// 利用模型ID创建对象
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ModleID"></param>
		public ModuleImage(DbLib db, int ModleID)
		{
            Load(db, ModleID);
		}

        /// <summary>
        /// 利用模型数据创建对象
        /// </summary>
        /// <param name="modleInfo"></param>
        public ModuleImage(DataRow modleInfo)
        {
            // ModuleFactory.CreateInstance reaches this constructor through
            // Activator.CreateInstance, passing the tbl_Modules row.
            Init(modleInfo);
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
            string flash = "";
            // An empty Param_Src leaves ImageStr as an empty string.
            if (Param_Src != "")
            {
                // A source ending in .swf, in any case, is read with FlashInfo to size the object
                // markup; any other source becomes an image tag.
                if (Param_Src.ToLower().EndsWith(".swf"))
                {
                    FlashInfo info = null;
                    try
                    {
                        // An http or https source is downloaded whole and read from memory; any
                        // other source is joined to the application's base directory with no
                        // separator added, e.g. 'upload/a.swf' becomes BaseDirectory +
                        // 'upload/a.swf'.
                        if (Param_Src.ToLower().StartsWith("http://")
                            || Param_Src.ToLower().StartsWith("https://"))
                        {
                            using WebClient wc = new WebClient();
                            byte[] bt = wc.DownloadData(Param_Src);
                            MemoryStream ms = new MemoryStream( bt);
                            info = new FlashInfo( ms);
                            ms.Close();
                            ms.Dispose();
                            bt = null;
                        }
                        else
                        {
                            info = new FlashInfo(AppDomain.CurrentDomain.BaseDirectory + Param_Src);
                        }
                        // The FlashInfo width and height are written into both the outer and the
                        // nested object tags.
                        flash = "<object classid='clsid:D27CDB6E-AE6D-11cf-96B8-444553540000' width='" + info.Width + "' height='" + info.Height + "'>";
                        flash += "<param name='movie' value='" + Param_Src + "'>";
                        flash += "<param name='quality' value='high'>";
                        flash += "<param name='wmode' value='transparent'>";
                        flash += "<param name='swfversion' value='6.0.65.0'>";
                        flash += "<!-- 此 param 标签提示使用 Flash Player 6.0 r65 和更高版本的用户下载最新版本的 Flash Player。如果您不想让用户看到该提示，请将其删除。 -->";
                        flash += "<param name='expressinstall' value='Scripts/expressInstall.swf'>";
                        flash += "<!-- 下一个对象标签用于非 IE 浏览器。所以使用 IECC 将其从 IE 隐藏。 -->";
                        flash += "<!--[if !IE]>-->";
                        flash += "<object type='application/x-shockwave-flash' data='" + Param_Src + "' width='" + info.Width + "' height='" + info.Height + "'>";
                        flash += "<!--<![endif]-->";
                        flash += "<param name='quality' value='high'>";
                        flash += "<param name='wmode' value='transparent'>";
                        flash += "<param name='swfversion' value='6.0.65.0'>";
                        flash += "<param name='expressinstall' value='Scripts/expressInstall.swf'>";
                        flash += "<!-- 浏览器将以下替代内容显示给使用 Flash Player 6.0 和更低版本的用户。 -->";
                        flash += "<div>";
                        flash += "<h4>此页面上的内容需要较新版本的 Adobe Flash Player。</h4>";
                        flash += "<p><a href='http://www.adobe.com/go/getflashplayer'><img src='http://www.adobe.com/images/shared/download_buttons/get_flash_player.gif' alt='获取 Adobe Flash Player' width='112' height='33' /></a></p>";
                        flash += "</div>";
                        flash += "<!--[if !IE]>-->";
                        flash += "</object>";
                        flash += "<!--<![endif]-->";
                        flash += "</object>";
                    }
                    catch (Exception e)
                    {
                        // A failed download or FlashInfo read puts the error message into ImageStr
                        // instead of markup, so the template still renders.
                        flash = "获取FLASH信息出错:" + e.Message;
                    }
                }
                else
                {
                    flash = "<image src='" + Param_Src + "' border='0' align='absmiddle'/>";
                    // The link is added only when Param_Url is set; Param_UrlTarget is inserted as
                    // is, even when empty.
                    if (Param_Url != "")
                    {
                        flash = "<a href='" + Param_Url + "' target='" + Param_UrlTarget + "'>" + flash + "</a>";
                    }
                }
            }
            string defaultBannerCode = "";
            HttpServerUtility u = HttpContext.Current.Server;
            // The default banner file is looked up on each render under
            // /skin/<skin>/defaultbanner.html; when it is missing, DefaultBanner is an empty
            // string.
            string defaultBannerCodeFile = u.MapPath("/skin/" + Common.GetSkin() + "/defaultbanner.html");
            if (File.Exists(defaultBannerCodeFile))
            {
                defaultBannerCode = Util.ReadFile(defaultBannerCodeFile);
            }

            // Registers Common as a type so templates can use it.
            ctx.AddType("Common", typeof(Common));
            ctx.Set<string>("DefaultBanner", defaultBannerCode);
            ctx.Set<string>("ImageStr", flash);
            ctx.Set<string>("Param_ExpandAttr", Param_ExpandAttr);
            // The template is trimmed before rendering.
            return RenderAct(ctx, tpldata.Trim());
        }

    }
}
