/*
 * Lets a site post or edit an offer on a remote gateway and load an existing one back for editing.
 * A form post with all six required fields becomes a sorted, MD5-signed key=value body sent to the
 * GateWay URL, and the numeric reply becomes an alert script in Message. A plain request with oid
 * and mid instead fetches the offer as XML into offer. ScriptPath, Message and offer are left for
 * the page to output.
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
using System.Net;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;

namespace SEOClass
{
    public partial class admin_seo_offer : System.Web.UI.Page
    {
        /// <summary>
        /// 供需对象
        /// </summary>
        protected OfferInfo offer = new OfferInfo();
        /// <summary>
        /// 脚本目录
        /// </summary>
        protected string ScriptPath = "";
        /// <summary>
        /// 服务器端消息显示数据
        /// </summary>
        protected string Message = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                ScriptPath = string.Format("http://{0}", new Uri(ConfigurationManager.AppSettings["GateWay"]).Host);
            }
            catch
            {
            }
            String ServerURL=ConfigurationManager.AppSettings["GateWay"];

            if (Request.Form.Count > 0)
            {
                // All six fields must be non-empty; otherwise the post is dropped and no message
                // is set.
                if (!string.IsNullOrEmpty(Request["mType"]) && !string.IsNullOrEmpty(Request["mTimeOut"])
                    && !string.IsNullOrEmpty(Request["fClass"]) && !string.IsNullOrEmpty(Request["sClass"])
                    && !string.IsNullOrEmpty(Request["mTitle"]) && !string.IsNullOrEmpty(Request["mContent"]))
                {
                    string param = "";
                    // Strips every non-word character, so "New offer!" is sent as "Newoffer";
                    // letters of any script survive because .NET's \w is Unicode-aware.
                    string title = Regex.Replace(Request["mTitle"], @"[^\w]", "");
                    // Content is sent as UTF-8 Base64 and then URL-encoded below, because Base64's
                    // +, / and = would otherwise be misread in a form body.
                    string content = Convert.ToBase64String(Encoding.UTF8.GetBytes(Request["mContent"]));
                    // Sorted keys fix the order of the signed string, so the same fields always
                    // give the same Sign.
                    SortedDictionary<string, string> data = new SortedDictionary<string, string>();
                    data.Add("mType", Request["mType"]);
                    data.Add("mTimeOut", Request["mTimeOut"]);
                    data.Add("fClass", Request["fClass"]);
                    data.Add("sClass", Request["sClass"]);
                    data.Add("mTitle", title);
                    data.Add("mContent", HttpUtility.UrlEncode(content));
                    data.Add("host", Request.Url.Host);
                    // Oid is added only when the request carries one, so a body without it is
                    // signed without it too.
                    if (!string.IsNullOrEmpty(Request["oid"]))
                    {
                        data.Add("Oid", Request["oid"]);
                    }
                    foreach(KeyValuePair<string,string> kv in data)
                    {
                        param+=kv.Key+"="+kv.Value+"&";
                    }
                    // Signs the body without its trailing & plus the site's LoginSign as uppercase
                    // hex MD5; param itself still ends in &, so the final body reads
                    // "k1=v1&...&kn=vn&Sign=HASH".
                    param+="Sign="+FormsAuthentication.HashPasswordForStoringInConfigFile(param.Remove(param.LastIndexOf("&"), 1) + Common.GetSiteInfo().GetString("LoginSign"), "MD5");
                    byte[] paramB = Encoding.UTF8.GetBytes(param);
                    using (WebClient wc = new WebClient())
                    {
                        try
                        {
                            wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                            string ret = Encoding.UTF8.GetString(wc.UploadData(ServerURL, "POST", paramB));

                            // The raw code is kept because ret is overwritten with the text to
                            // show, while the redirects below test the code.
                            string raw = ret;
                            wc.Dispose();
                            switch (ret)
                            {
                                case "0":
                                    ret = "数据提交不完整！";
                                    break;
                                case "1":
                                    ret = "提交成功！";
                                    break;
                                case "2":
                                    ret = "签名不正确！";
                                    break;
                                case "3":
                                    ret = "服务器端数据处理失败！";
                                    break;
                                case "99":
                                    // The doubled backslash reaches the script as \n, so the alert
                                    // shows two lines.
                                    ret = "网站未在91Biz注册，请先注册网站！\\n网站推广 -> 公司基本资料";
                                    break;
                                default:
                                    ret = "发生了未知错误！";
                                    break;
                            }
                            
                            // Only code 1 (to offerList.aspx) and code 99 (to CorpBase.aspx)
                            // redirect after the alert; other replies just alert.
                            Message = "<script type=\"text/javascript\">alert(\"" + ret
                                + "\");" + ("99".Equals(raw) ? "document.location = \"CorpBase.aspx\";" : "")
                                + ("1".Equals(raw) ? "document.location = \"offerList.aspx\";" : "") + "</script>";
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the upload, including an HTTP error status, lands
                            // here; the message is JavaScript-encoded so quotes in it cannot end
                            // the alert string.
                            Message = "<script type=\"text/javascript\">alert(\"" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\");" + "document.location = \"CorpBase.aspx\";</script>";
                        }
                    }
                }
            }
            else
            {
                // Without both oid and mid nothing is fetched and offer stays the empty instance
                // created with the page.
                if (!string.IsNullOrEmpty(Request["oid"]) && !string.IsNullOrEmpty(Request["mid"]))
                {
                    ServerURL += string.Format("?getOffer=1&oid={0}&mid={1}&host={2}", Request["oid"], Request["mid"], Request.Url.Host);
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(ServerURL);
                        // A reply whose root is not datatable leaves offer untouched and sets no
                        // message.
                        if("datatable".Equals(doc.DocumentElement.LocalName,StringComparison.OrdinalIgnoreCase))
                        {
                            foreach(XmlNode xn in doc.DocumentElement.SelectSingleNode("//DataTable/TBody").ChildNodes)
                            {
                                // Each row replaces offer, so after the loop it holds the last row
                                // under TBody.
                                offer = new OfferInfo();
                                int o = 0;
                                // Text that does not parse leaves the id at 0, since TryParse sets
                                // its out value to 0 on failure.
                                Int32.TryParse(xn.SelectSingleNode("Oid").InnerText, out o);
                                offer.Oid = o;
                                int m = 0;
                                Int32.TryParse(xn.SelectSingleNode("Mid").InnerText, out m);
                                offer.Mid = m;
                                int t = 0;
                                Int32.TryParse(xn.SelectSingleNode("OType").InnerText, out t);
                                offer.OType = t;
                                offer.OTitle = xn.SelectSingleNode("OTitle").InnerText;
                                offer.OContent = xn.SelectSingleNode("OContent").InnerText;
                                offer.Cid = xn.SelectSingleNode("Cid").InnerText;
                                offer.ParentId = xn.SelectSingleNode("ParentId").InnerText;
                                //  发布日期
                                DateTime cd = DateTime.Now;
                                // On unparseable text TryParse sets cd to DateTime.MinValue.
                                DateTime.TryParse(xn.SelectSingleNode("CDate").InnerText, out cd);
                                offer.CDate = cd;
                                //  有效天数
                                DateTime to = cd;
                                DateTime.TryParse(xn.SelectSingleNode("OTimeOut").InnerText, out to);
                                // Stored as days from publish to expiry, rounded by "N0": an
                                // expiry 29.75 days after CDate gives "30", an empty element gives
                                // "0", and a large count gets the current culture's group
                                // separators.
                                offer.OTimeOut = string.IsNullOrEmpty(xn.SelectSingleNode("OTimeOut").InnerText) ? "0" : (to - cd).TotalDays.ToString("N0");
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // A missing element or a network error ends here; unlike the post branch,
                        // Message gets the bare text, not a script.
                        Message = ex.Message;
                    }
                }
            }
        }
    }
}
