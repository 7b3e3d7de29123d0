/*
 * Renders the left-hand menu of the company/contact pages from contact_left.html. GetHtml starts
 * six template flags at false. It turns the four page flags on from the site's tbl_SinglePage rows
 * that have content, and the two certificate flags on from row counts in tbl_Cert. It then merges
 * the shared values through Common.ParseCommonTemplate and renders. The site is fixed when the
 * object is constructed.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using Velleto.Common;
using Velleto.Db;
using System.Web.SessionState;
using SiteBuilder.Web.SiteAdmin;

namespace SiteBuilder.Web
{
	public class PageContactLeft
	{
		HttpRequest Request;
		HttpResponse Response;
		HttpServerUtility Server;

		HttpSessionState Session;

        //站点信息
		DataReaderEx _siteInfo;

		/// <summary>
		/// The constructor must run during a request, since it reads HttpContext.Current. Site info
		/// is loaded once here, so every later GetHtml call on this instance uses the same site.
		/// </summary>
		public PageContactLeft()
		{
            Request = HttpContext.Current.Request;
            Response = HttpContext.Current.Response;
            Server = HttpContext.Current.Server;
            Session = HttpContext.Current.Session;

            _siteInfo = Common.GetSiteInfo();
		}

        public string GetHtml()
        {
            Activa.SharpTemplate.SharpTemplate template = new Activa.SharpTemplate.SharpTemplate<Activa.SharpTemplate.Config.ProMeshHtml>();

            Activa.LazyParser.ParserContext context = new Activa.LazyParser.CSharpContext();

            // All six flags are set up front so the template can test each name even when no
            // matching row or certificate exists.
            context.Set("pHistology", false);
            context.Set("pQualification", false);
            context.Set("pCertificate", false);
            context.Set("pCulture", false);
            context.Set("pGrowth", false);
            context.Set("pJobs", false);

            DbLib db = Common.GetDbLib();
            string html;
            try
            {
                // 背双语
                DataTable dt = db.GetData("select * from tbl_SinglePage " + Common.GetLeftByLang("tbl_SinglePage", "PageID", "PageID_1") + " where SiteID = " + _siteInfo.GetInt("SiteID"));
                // The query above places the fragment from Common.GetLeftByLang between the table
                // name and WHERE, so that fragment has to be valid SQL in that position.
                DataReaderEx reader = new DataReaderEx(dt);

                while (reader.MoveNext())
                {
                    // A page type counts only when its Content is non-empty, so an empty page
                    // leaves its flag false. Rows of other page types are ignored.
                    if (reader.GetInt("PageType") == (int)Core.Constants.PageType.Histology && reader.GetString("Content").Length > 0)
                    {
                        context.Set("pHistology", true);
                    }

                    else if (reader.GetInt("PageType") == (int)Core.Constants.PageType.Culture && reader.GetString("Content").Length > 0)
                    {
                        context.Set("pCulture", true);
                    }

                    else if (reader.GetInt("PageType") == (int)Core.Constants.PageType.Growth && reader.GetString("Content").Length > 0)
                    {
                        context.Set("pGrowth", true);
                    }

                    else if (reader.GetInt("PageType") == (int)Core.Constants.PageType.Jobs && reader.GetString("Content").Length > 0)
                    {
                        context.Set("pJobs", true);
                    }
                }

                // Two certificate types are counted separately. A count above zero for the first
                // sets pQualification, and for the second sets pCertificate.
                object objTemp = db.ExecuteScalar("select count(*) from tbl_Cert " + Common.GetLeftByLang("tbl_Cert", "CertID", "CertID_1") + " where SiteID = " + _siteInfo.GetInt("SiteID") + " AND CertType = " + (int)CertType.经营资质);
                int icount = Convert.ToInt32(objTemp);

                if (icount > 0)
                {
					context.Set("pQualification", true);
				}

                objTemp = db.ExecuteScalar("select count(*) from tbl_Cert " + Common.GetLeftByLang("tbl_Cert", "CertID", "CertID_1") + " where SiteID = " + _siteInfo.GetInt("SiteID") + " AND CertType = " + (int)CertType.生产许可);
                icount = Convert.ToInt32(objTemp);

                if (icount > 0)
                {
					context.Set("pCertificate", true);
				}

                // The returned context replaces the local one, and it is what gets rendered.
                context = Common.ParseCommonTemplate(context);

                string strTemp = Common.GetTemplate("contact_left.html");

                html = template.Render(template.Parse(strTemp), context);
            }
            finally
            {
                // Closing in finally releases the connection even when a query or the render
                // throws. The exception still propagates to the caller.
                db.Close();
            }

            return html;
        }
	}
}
