using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using Velleto.Common;
using Velleto.Db;
using System.Text;

namespace SiteBuilder.Web
{
	public class PageFoot
	{
        HttpRequest Request;
        HttpResponse Response;
        HttpServerUtility Server;
        HttpSessionState Session;

		//站点信息
		DataReaderEx _siteInfo;

		public PageFoot()
		{
            Request = HttpContext.Current.Request;
            Response = HttpContext.Current.Response;
            Server = HttpContext.Current.Server;
            Session = HttpContext.Current.Session;

			_siteInfo = Common.GetSiteInfo();
		}

        ~PageFoot()
        {
        }

        public string GetHtml()
        {
            Activa.SharpTemplate.SharpTemplate template = new Activa.SharpTemplate.SharpTemplate<Activa.SharpTemplate.Config.ProMeshHtml>();

            Activa.LazyParser.ParserContext context = new Activa.LazyParser.CSharpContext();

			context.Set("SiteInfo", _siteInfo);
            // AddType exposes the static Common and Util classes so that template expressions can
            // call them.
            context.AddType("Common", typeof(Common));
            context.AddType("Util", typeof(Util));

			context.Set("Year",DateTime.Now.Year.ToString());
			context.Set("Domain", Request.Url.Host);
			
			context.Set("Company", _siteInfo.GetString("Company"));			

			context.Set("Tel", _siteInfo.GetString("Tel"));
			context.Set("Email", _siteInfo.GetString("SmtpMail"));
			context.Set("Address", _siteInfo.GetString("Address"));
			context.Set("PostCode", _siteInfo.GetString("PostCode"));
			// The ICP value is wrapped in a link and placed in the context as ready-made HTML.
			string copyright = "<a class='copyright' href='http://www.miibeian.gov.cn' Target='_blank'>" + _siteInfo.GetString("ICP") + "</a>";
			context.Set("ICP", copyright);
			string html = Common.GetTemplate("foot.html");

            //自定义页脚
            if (_siteInfo.GetInt("UseCustomFoot") == 1 && !Common.GetSkin().StartsWith("u_"))
            {
                // This branch runs only when UseCustomFoot is 1 and the skin name does not start
                // with "u_". Otherwise foot.html stays as the template.
                string sWhere = "SiteID = " + _siteInfo.GetInt("SiteID");

                sWhere += " AND PageType = " + (int)Core.Constants.PageType.Foot;

                DbLib lib = Common.GetDbLib();

                DataTable dt = lib.GetData("select top 1 * from tbl_SinglePage " + Common.GetLeftByLang("tbl_SinglePage", "PageID", "PageID_1") + " where " + sWhere);
                // The connection can be closed before reading, because DataReaderEx walks the
                // already-filled DataTable.
                lib.Close();

                DataReaderEx reader = new DataReaderEx(dt);
                if (reader.RowCount < 1)
                {
                    // With no footer row, a fixed notice saying the custom footer has no content
                    // is rendered in place of the footer.
                    html = "网站启用了自定义页尾，但没有编辑页尾内容";
                }
                else
                {
                    // Unlike the header in PageTop, the stored content is used as the template
                    // without HtmlDecode.
                    html = reader.GetString("Content");
                }
            }

            // The default is empty, so the marker renders as nothing unless the condition below
            // sets it.
            context.Set("copyright", "");


            SNInfo sn = RandNum.GetSNInfo(_siteInfo.GetString("SN"));
            if ((Common.SingleWeb && (sn == null || sn.Validate() == false)) || _siteInfo.GetInt("fIDProd") == 3199)
            {
                context.Set("copyright", Common.CopyRight);
            }

            int pos = html.IndexOf("$[copyright]");

            if (pos == -1)
            {
                pos = html.IndexOf("</body>");

                if (pos == -1)
                {
                    pos = html.IndexOf("</html>");
                }

                if (pos > -1)
                {
                    html = html.Insert(pos, "$[copyright]");
                }
                else
                {
                    html += "$[copyright]";
                }
            }

            string strHtml = template.Render(template.Parse(html), context);

            // The widget script is added only for a positive WebCallID, and only when the rendered
            // HTML does not already contain the widget host's name.
            if (_siteInfo.GetInt("WebCallID") > 0 && strHtml.IndexOf(".51kehu.") == -1)
            {
                // The hash is MD5 of the WebCallID followed by a fixed key string. The WebUserID
                // cookie is URL-encoded, or left empty when it is absent.
                string check = Cryptography.MD5(_siteInfo.GetInt("WebCallID") + "WEBCALL_KEY_PLACEHOLDER");

                strHtml += "<script language='javascript' src='http://chat.51kehu.com/init/Init.aspx?SiteID=" + _siteInfo.GetInt("WebCallID")
                    + "&Left=MAX&Top=150&Style=" + _siteInfo.GetString("WebCallColor") + "&NoCheckDomainHash=" + check + "&UserID=" + (Request.Cookies["WebUserID"] != null ? HttpUtility.UrlEncode(Request.Cookies["WebUserID"].Value) : "") + "'></script>";
            }

            if (Common.SingleWeb)
            {
                strHtml += "<!-- Single Web = true -->";
            }

			strHtml += "<script type=\"text/javascript\" src=\"/share/floaters.js\"></script>";

            strHtml += "<script type=\"text/javascript\" src=\"/home/IMPanel.aspx\"></script>";


            //取计数器
            DbLib counterLib = Common.GetDbLib();
            // Convert.ToString turns a null or DBNull result into "", so the empty check below
            // skips sites without a counter row. Any other value is appended as-is.
            string other = Convert.ToString(counterLib.ExecuteScalar("select Other from tbl_Counter where SiteID = " + _siteInfo.GetString("SiteID")));
            counterLib.Close();
            if (!string.IsNullOrEmpty(other))
            {
                strHtml += other;
            }

            // Editing scripts are skipped for fIDProd 3101 and 3103. SysAdm or TableAdm gets the
            // drag-sort and module scripts and is checked first. EditorAdm or SiteAdm gets only
            // EditModules.js.
            if (_siteInfo.GetInt("fIDProd") != 3101 && _siteInfo.GetInt("fIDProd") != 3103)
            {
                if (SiteAdmin.Security.HasPerm("SysAdm") || SiteAdmin.Security.HasPerm("TableAdm"))
                {
                    strHtml += "<script type=\"text/javascript\" src=\"/share/DragSort.js\"></script>";
                    strHtml += ("<script type=\"text/javascript\" src=\"/share/modules.js\"></script>");
                }
                else if (SiteAdmin.Security.HasPerm("EditorAdm") || SiteAdmin.Security.HasPerm("SiteAdm"))
                {
                    strHtml += ("<script type=\"text/javascript\" src=\"/share/EditModules.js\"></script>");
                }
            }
            return strHtml;
        }
	}
}
