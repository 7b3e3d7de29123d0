/*
 * Produces the page header HTML. GetHtml exposes a SiteDataAdapter and the site info to the
 * template, sets logo and banner values, and picks top.html or the site's custom header. It then
 * fills and places two markers, $[notice] and $[ChargeTips]. ChargeTips depends on decrypting the
 * current skin's Mark value and on the serial number in single-web mode. One DbLib connection
 * serves the adapter and both queries and is closed after rendering.
 */
using System;
using System.Data;
using System.Web;
using SiteBuilder.Web.SiteAdmin;
using Velleto;
using Velleto.Common;
using Velleto.Db;
using System.Text;
using System.Web.SessionState;

namespace SiteBuilder.Web
{
	public class PageTop
	{
        HttpRequest Request;
        HttpResponse Response;
        HttpServerUtility Server;

        HttpSessionState Session;
		//站点信息
		DataReaderEx _siteInfo;

		public PageTop()
		{			
            Request = HttpContext.Current.Request;
            Response = HttpContext.Current.Response;
            Server = HttpContext.Current.Server;
            Session = HttpContext.Current.Session;

			_siteInfo = Common.GetSiteInfo();
		}

        public string GetHtml()
        {
            DbLib dbLib = Common.GetDbLib();

            //发布信息会员
            SiteDataAdapter sdaObject = new SiteDataAdapter(dbLib);

            Activa.SharpTemplate.SharpTemplate template = new Activa.SharpTemplate.SharpTemplate<Activa.SharpTemplate.Config.ProMeshHtml>();

            Activa.LazyParser.ParserContext context = new Activa.LazyParser.CSharpContext();

            // The template can call the adapter during Render, so dbLib has to stay open until
            // Render has finished.
            context.Set("DataAdapter", sdaObject);

            context.Set("SiteInfo", _siteInfo);

            context.Set("IsFlash", false);

            context.AddType("Common", typeof(Common));
            context.AddType("Util", typeof(Util));

            context.Set("Logo", sdaObject.GetLogoHtml());

            // The .swf check ignores case. BannerUrl is built as /comdata/{SiteID}/{Banner}, and
            // the Banner HTML below is set in either case.
            if (_siteInfo.GetString("Banner").ToLower().EndsWith(".swf"))
            {
                string url = "/comdata/" + _siteInfo.GetString("SiteID") + "/" + _siteInfo.GetString("Banner");
                context.Set("IsFlash", true);
                context.Set("BannerUrl", url);				
            }

            context.Set("Banner", sdaObject.GetBannerHtml(-1));

            // The returned context replaces the local one for everything set afterwards.
            context = Common.ParseCommonTemplate(context);

            //头部
            string strTopHtml = Common.GetTemplate("top.html");

            //自定义页头
            if (_siteInfo.GetInt("UseCustomTop") == 1 && !Common.GetSkin().StartsWith("u_"))
            {
                // This branch runs only when UseCustomTop is 1 and the skin name does not start
                // with "u_".
                string sWhere = "SiteID = " + _siteInfo.GetInt("SiteID");

                sWhere += " AND PageType = " + (int)Core.Constants.PageType.Top;

                DataTable dt = dbLib.GetData("select top 1 * from tbl_SinglePage" + Common.GetLeftByLang("tbl_SinglePage", "PageID", "PageID_1") + " where " + sWhere);

                DataReaderEx reader = new DataReaderEx(dt);

                if (reader.RowCount < 1)
                {
                    strTopHtml = "网站启用了自定义页头，但没有编辑页头内容";
                }
                else
                {
                    // The stored header is HTML-decoded before it is parsed as a template.
                    strTopHtml = System.Web.HttpUtility.HtmlDecode(reader.GetString("Content"));
                }
            }

            context.Set("notice", "");

            // The free-notice link is set only for fIDProd 3199. It points at freewarn.aspx on the
            // current host.
            if (_siteInfo.GetInt("fIDProd") == 3199)
            {
                context.Set("notice", "<a href='http://" + Request.Url.Host + "/freewarn.aspx'>" + Common.Notice + "</a>");
            }

            // A missing marker goes before "<body>", then "</body>", then "</html>". With none of
            // these it is prepended. For "<html><body>", the result is "<html>$[notice]<body>".
            int pos = strTopHtml.IndexOf("$[notice]");

            if (pos == -1)
            {
                pos = strTopHtml.IndexOf("<body>");

                if (pos == -1)
                {
                    pos = strTopHtml.IndexOf("</body>");
                }

                if (pos == -1)
                {
                    pos = strTopHtml.IndexOf("</html>");
                }

                if (pos > -1)
                {
                    strTopHtml = strTopHtml.Insert(pos, "$[notice]");
                }
                else
                {
                    strTopHtml = "$[notice]" + strTopHtml;
                }
            }

            context.Set("ChargeTips", "");

            #region Single web
            SNInfo sn = RandNum.GetSNInfo(_siteInfo.GetString("SN"));
            
            // Single quotes in the skin id are doubled for the SQL literal. A null scalar plus ""
            // gives "", which selects the "data lost" branch.
            string markStr = dbLib.ExecuteScalar("select Mark from tbl_Skin where SkinID = '" + (Common.GetSkin() + "").Replace("'", "''") + "'") + "";
            
            if (markStr != "")
            {
                try
                {
                    bool NoCharge = false;

                    // The decrypted Mark is split on '_'. "x_1" sets NoCharge, "x_0" does not, and
                    // a value with any other number of parts (e.g. "x" or "a_b_c") also sets it.
                    markStr = Cryptography.RC2Decrypt(markStr);
                    string[] tempList = markStr.Split('_');
                    if (tempList.Length == 2)
                    {
                        if ((tempList[1] + "") == "1")
                        {
                            NoCharge = true;
                        }
                    }
                    else
                    {
                        NoCharge = true;
                    }

                    // The paid-template tip appears only when NoCharge is set, single-web mode is
                    // on, and the key is missing or invalid.
                    if (NoCharge && Common.SingleWeb && (sn == null || sn.Validate() == false))
                    {
                        context.Set("ChargeTips", "<div align='center' style='line-height:60px;height:60px;font-size:12pt;font-weight:bold;color:#DC0D07;background-color:#EDF82C;border:solid 1px #F22D2D;'>您当前使用的是需要付费的模板，在没有获得建站王商业授权之前是不能正常使用的。为您的网站购买商业授权，<a href='http://www.selrevia.net/autoweb/license.aspx' target='_blank' style='font-size:12pt;'>请点击这里</a></div>");
                    }
                }
                catch
                {
                    // A Mark that fails to decrypt gets a different message ("data altered") under
                    // the same license condition.
                    if (Common.SingleWeb && (sn == null || sn.Validate() == false))
                    {
                        context.Set("ChargeTips", "<div align='center' style='line-height:60px;height:60px;font-size:12pt;font-weight:bold;color:#DC0D07;background-color:#EDF82C;border:solid 1px #F22D2D;'>您当前使用的模板有效数据已被更改，无法继续正常使用，获得授权后即可恢复正常。为您的网站购买商业授权，<a href='http://www.selrevia.net/autoweb/license.aspx' target='_blank' style='font-size:12pt;'>请点击这里</a></div>");
                    }
                }
            }
            else
            {
                // An empty or absent Mark gets the "data lost" message under the same license
                // condition.
                if (Common.SingleWeb && (sn == null || sn.Validate() == false))
                {
                    context.Set("ChargeTips", "<div align='center' style='line-height:60px;height:60px;font-size:12pt;font-weight:bold;color:#DC0D07;background-color:#EDF82C;border:solid 1px #F22D2D;'>您当前使用的模板有效数据已丢失，无法继续正常使用，获得授权后即可恢复正常。为您的网站购买商业授权，<a href='http://www.selrevia.net/autoweb/license.aspx' target='_blank' style='font-size:12pt;'>请点击这里</a></div>");
                }
            }

            #endregion

            // Placement follows the same rules as $[notice]. Inserting before the same "<body>"
            // puts this marker after it, e.g. "$[notice]$[ChargeTips]<body>".
            pos = strTopHtml.IndexOf("$[ChargeTips]");

            if (pos == -1)
            {
                pos = strTopHtml.IndexOf("<body>");

                if (pos == -1)
                {
                    pos = strTopHtml.IndexOf("</body>");
                }

                if (pos == -1)
                {
                    pos = strTopHtml.IndexOf("</html>");
                }

                if (pos > -1)
                {
                    strTopHtml = strTopHtml.Insert(pos, "$[ChargeTips]");
                }
                else
                {
                    strTopHtml = "$[ChargeTips]" + strTopHtml;
                }
            }

            string nHtml = template.Render(template.Parse(strTopHtml), context);
			// The connection is closed only after Render, because the template may still use the
			// adapter.
			dbLib.Close();

            return nHtml;
        }
	}
}
