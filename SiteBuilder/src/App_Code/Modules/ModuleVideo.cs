/*
 * Turns a module's stored source, width and height into player markup and hands it to the template
 * engine. The Param_ properties read and write the module's info store and turn missing values
 * into an empty string or zero. GetPlayerHtml picks one of four markup shapes by the source's file
 * extension. Render builds the shared template context, adds that markup as VideoStr and renders
 * the template, so the settings must be in place before Render is called.
 */
using System;
using System.Data;
using SiteBuilder.Web;
using Velleto.Db;
using Velleto.Common;


namespace SiteBuilder.Modules
{
    /// <summary>
    /// 内容模块。
    /// </summary>
    public class ModuleVideo : ModuleAbstract
    {
        /// <summary>
        /// Media address that both chooses the player and goes into the markup; concatenating with
        /// an empty string turns a missing value into "" rather than null.
        /// </summary>
        public String Param_Src
        {
            get {return (""+this.ModuleInfo["Param_Src"]);}
            set { ModuleInfo["Param_Src"] = value; }
        }

        /// <summary>
        /// Prefixing "0" lets an absent value parse as 0 and leaves digits unchanged ("320" becomes
        /// "0320", read as 320); a sign or any non-digit text makes Convert.ToInt32 throw a
        /// FormatException.
        /// </summary>
        public int Param_Width
        {
            get { return Convert.ToInt32("0" + ModuleInfo["Param_Width"]); }
            set { ModuleInfo["Param_Width"] = value; }
        }
        /// <summary>
        /// Same conversion as Param_Width; an unset height renders as height='0'.
        /// </summary>
        public int Param_Height
        {
            get { return Convert.ToInt32("0" + ModuleInfo["Param_Height"]); }
            set { ModuleInfo["Param_Height"] = value; }
        }


        /// <summary>
        /// 默认构造函数。
        /// </summary>
        public ModuleVideo() : base() { }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public ModuleVideo(DbLib db, int ModleID) : base() { Load(db, ModleID); }
        /// <summary>
        /// 构造函数。
        /// </summary>
        public ModuleVideo(DataRow modleInfo) : base() { Init(modleInfo); }



        /// <summary>
        /// Extensions are matched on a lowercased copy, so "Clip.FLV" takes the .flv branch, while
        /// the original-case Param_Src is what goes into the attributes.
        /// </summary>
        public string GetPlayerHtml()
        {


            string channelpath = this.Param_Src.ToLower();
            string playerpath = "";


            // A .flv source is not played directly: a fixed player movie under /images is loaded
            // and gets the source through FlashVars, given once as a param for the object and
            // again on the nested embed for browsers that only read the embed.
            if (channelpath.EndsWith(".flv"))
            {
                playerpath = playerpath + "<object classid='clsid:d27cdb6e-ae6d-11cf-96b8-444553540000' codebase='http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,29,0' width='" + this.Param_Width + "' height='" + this.Param_Height + "'>";
                playerpath = playerpath + "<param name='movie' value='/images/Flvplayer.swf?autostart=true' />";
                playerpath = playerpath + "<param name='quality' value='high' />";
                playerpath = playerpath + "<param name='allowFullScreen' value='true' />";
                playerpath = playerpath + "<param name='wmode' value='transparent' />";
                playerpath = playerpath + "<param name='FlashVars' value='file=" + this.Param_Src + "&autostart=true' />";
                playerpath = playerpath + "<embed src='/images/Flvplayer.swf' allowfullscreen='true' flashvars='file=" + this.Param_Src + "&autostart=true' quality='high' pluginspage='http://www.macromedia.com/go/getflashplayer' type='application/x-shockwave-flash' width='" + this.Param_Width + "' height='" + this.Param_Height + "'></embed>";
                playerpath = playerpath + "</object>";
            }
            else if (channelpath.EndsWith(".swf"))
            {
                // A .swf source is itself the movie, so a bare embed with the source as src is
                // enough; this branch uses double-quoted attributes, unlike the others.
                playerpath = playerpath + "<embed height=\"" + this.Param_Height + "\" width=\"" + this.Param_Width + "\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\"  src=\"" + this.Param_Src + "\" wmode=\"window\"  play=\"true\" loop=\"false\" menu=\"false\"></embed>";
            }
            else if (channelpath.EndsWith(".rm") || channelpath.EndsWith(".rmvb"))
            {
                // .rm and .rmvb get an object whose SRC param carries the source, with a nested
                // embed repeating SRC, CONSOLE and CONTROLS as a fallback.
                playerpath = playerpath + "<object classid='clsid:cfcdaa03-8be4-11cf-b84b-0020afbbccfa' height='" + this.Param_Height + "' width='" + this.Param_Width + "'>";
                playerpath = playerpath + "<param name='AUTOSTART' value='1'>";
                playerpath = playerpath + "<param name='SHUFFLE' value='0'>";
                playerpath = playerpath + "<param name='PREFETCH' value='0'>";
                playerpath = playerpath + "<param name='NOLABELS' value='0'>";
                playerpath = playerpath + "<param name='TRANSPARENT' value='1'>";
                playerpath = playerpath + "<param name='SRC' value='" + this.Param_Src + "'>";
                playerpath = playerpath + "<param name='CONTROLS' value='ImageWindow'>";
                playerpath = playerpath + "<param name='CONSOLE' value='Clip1'>";
                playerpath = playerpath + "<param name='LOOP' value='0'>";
                playerpath = playerpath + "<param name='NUMLOOP' value='0'>";
                playerpath = playerpath + "<param name='CENTER' value='0'>";
                playerpath = playerpath + "<param name='MAINTAINASPECT' value='0'>";
                playerpath = playerpath + "<param name='BACKGROUNDCOLOR' value='#000000'>";
                playerpath = playerpath + "<embed SRC='" + this.Param_Src + "' type='audio/x-pn-realaudio-plugin' CONSOLE='Clip1' CONTROLS='ImageWindow' HEIGHT='" + this.Param_Height + "' WIDTH='" + this.Param_Width + "' AUTOSTART='true'>";
                playerpath = playerpath + "</object>";
            }
            else
            {
                // Every other extension, including an empty source, falls through to this
                // object-only markup, which has no embed fallback and passes the source as the
                // FileName param.
                playerpath = playerpath + "<object classid='clsid:22d6f312-b0f6-11d0-94ab-0080c74c7e95' width='" + this.Param_Width + "' height='" + this.Param_Height + "' codebase='http://activex.microsoft.com/activex/controls/mplayer/en/nsmp2inf.cab#Version=6,4,5,715' standby='Loading Microsoft Windows Media Player components...' type='application/x-oleobject'>";
                playerpath = playerpath + "<param name='AutoRewind' value='1'>";
                playerpath = playerpath + "<param name='FileName' value='" + this.Param_Src + "'>";
                playerpath = playerpath + "<param name='ShowControls' value='1'>";
                playerpath = playerpath + "<param name='ShowPositionControls' value='0'>";
                playerpath = playerpath + "<param name='ShowAudioControls' value='1'>";
                playerpath = playerpath + "<param name='ShowTracker' value='0'>";
                playerpath = playerpath + "<param name='ShowDisplay' value='0'>";
                playerpath = playerpath + "<param name='ShowStatusBar' value='0'>";
                playerpath = playerpath + "<param name='ShowGotoBar' value='0'>";
                playerpath = playerpath + "<param name='ShowCaptioning' value='0'>";
                playerpath = playerpath + "<param name='AutoStart' value='1'>";
                playerpath = playerpath + "<param name='Volume' value='-2500'>";
                playerpath = playerpath + "<param name='AnimationAtStart' value='0'>";
                playerpath = playerpath + "<param name='TransparentAtStart' value='1'>";
                playerpath = playerpath + "<param name='AllowChangeDisplaySize' value='0'>";
                playerpath = playerpath + "<param name='AllowScan' value='0'>";
                playerpath = playerpath + "<param name='EnableContextMenu' value='0'>";
                playerpath = playerpath + "<param name='ClickToPlay' value='0'>";
                playerpath = playerpath + "</object>";
            }


            return playerpath;

        }


        /// <summary>
        /// 根据模板生成模块Html。
        /// </summary>
        /// <param name="tpldata">模板数据</param>
        /// <param name="dataAdapter">站点数据源</param>
        /// <returns>模块Html</returns>
        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            // The shared template variables are set up first; the returned context is the one the
            // values below are added to and that RenderAct then uses.
            Activa.LazyParser.ParserContext pageContext = SetPublicTplVars(dataAdapter);


            // Player markup is rebuilt from the current settings on every render; nothing is
            // cached.
            string VideoStr=GetPlayerHtml();


            // Registers SiteBuilder.Web.Common under the name Common and the markup as VideoStr;
            // both must be set before RenderAct runs or the template cannot refer to them.
            pageContext.AddType("Common", typeof(SiteBuilder.Web.Common));

            pageContext.Set<string>("VideoStr", VideoStr);


            // Renders tpldata against the prepared context; the result is the module HTML returned
            // to the caller.
            return RenderAct(pageContext, tpldata);
        }
    }
}
