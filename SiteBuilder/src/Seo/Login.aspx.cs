/*
 * Forwards the signed-in site administrator to the gateway: the stored password for the session's
 * user name and current site is looked up, and if found an auto-submitting hidden form with host,
 * site sign, user, password and site id is written and the response ends.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using SiteBuilder.Web;
using Velleto.Db;
using System.Text;

namespace SEOClass
{
    public partial class admin_seo_Login : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

            DbLib db = Common.GetDbLib();
            // Convert.ToString turns a missing session value into an empty string; doubling single
            // quotes keeps the name inside the quoted SQL literal.
            string userName = Convert.ToString(Session["SiteUserName"]).Replace("'", "''");
            object pwd = db.ExecuteScalar(string.Format("select Password from tbl_SiteAdmin where UserName='{0}' and SiteID={1}", userName, Common.GetSiteInfo().GetInt("SiteID")));
            db.Close();

            // With no matching row nothing is written here and the page renders its own markup.
            if (pwd != null)
            {
                string path = ConfigurationManager.AppSettings["GateWay"];
                StringBuilder sb = new StringBuilder();
                sb.Append("<form id='fsubmit' name='fsubmit' action='" + path + "' method='post'>");
                sb.AppendFormat("<input type='hidden' name='host' value='{0}'/>", Request.Url.Host);
                sb.AppendFormat("<input type='hidden' name='LoginSign' value='{0}'/>", Common.GetSiteInfo().GetString("LoginSign"));
                sb.Append("<input type='hidden' name='target' value='Login'/>");
                sb.AppendFormat("<input type='hidden' name='U' value='{0}'/>", Session["SiteUserName"]);
                sb.AppendFormat("<input type='hidden' name='P' value='{0}'/>", pwd);
                sb.AppendFormat("<input type='hidden' name='sid' value='{0}'/>", Common.GetSiteInfo().GetInt("SiteID"));
                sb.Append("<input type='submit' value='提' style='display:none;'></form>");
                sb.Append("<script>document.forms['fsubmit'].submit();</script>");
                Response.Write(sb.ToString());
                // Ends the response so the page's own markup is not appended after the script.
                Response.End();
            }
        }

    }
}
