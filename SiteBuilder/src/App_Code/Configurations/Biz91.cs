/*
 * Sends site data to an external gateway whose URL comes from the GateWay app setting: deleting a
 * supply offer, registering the company, and syncing a news article or a product. Each method
 * reads fields from the current HTTP request into a SortedDictionary and joins them as key=value&
 * pairs. It appends a Sign value, the MD5 of that string without its last ampersand plus the
 * site's LoginSign, and posts the UTF-8 bytes as a form body. The numeric reply code is turned
 * into a message. Delete and Register return a script block that alerts and redirects, while
 * SynNews and SynProduct return only the message text. Register also stores a sign returned by the
 * gateway when the site has none yet.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Net;
using SiteBuilder.Web;

namespace SEOClass
{
   public class Biz91
    {
        /// <summary>
        ///删除供应信息
        /// </summary>
        public string Delete()
        {
            string result = string.Empty;
            // Both oid and mid must be present; otherwise nothing is sent and an empty string is
            // returned.
            if (!string.IsNullOrEmpty(HttpContext.Current.Request["oid"]) && !string.IsNullOrEmpty(HttpContext.Current.Request["mid"]))
            {
                // Keys come out in sorted order, so the signed string does not depend on the order
                // the Add calls are made in.
                SortedDictionary<string, string> param = new SortedDictionary<string, string>();
                param.Add("del", "1");
                param.Add("oid", HttpContext.Current.Request["oid"]);
                param.Add("mid", HttpContext.Current.Request["mid"]);
                param.Add("host", HttpContext.Current.Request.Url.Host);
                string pString = "";
                foreach (KeyValuePair<string, string> kp in param)
                {
                    // Values are joined as they arrive here, without the URL encoding that
                    // Register applies.
                    pString = pString + kp.Key + "=" + kp.Value + "&";
                }
                // With del=1, host=h, mid=5 and oid=7, pString is "del=1&host=h&mid=5&oid=7&". The
                // hash covers "del=1&host=h&mid=5&oid=7" followed by LoginSign, and the body
                // becomes "...oid=7&Sign=" plus the uppercase hex digest.
                pString = pString + "Sign=" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(pString.Remove(pString.LastIndexOf("&"), 1) + Common.GetSiteInfo().GetString("LoginSign"), "MD5");
                byte[] b = Encoding.UTF8.GetBytes(pString);
                WebClient wc = new WebClient();
                try
                {
                    wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    // The whole reply body is compared as one code string, so any extra text falls
                    // to the default message.
                    string s = Encoding.UTF8.GetString(wc.UploadData(System.Configuration.ConfigurationManager.AppSettings["GateWay"], "POST", b));
                    string resultstr = s;
                    wc.Dispose();
                    switch (s)
                    {
                        case "0":
                            s = "数据提交不完整！";
                            break;
                        case "1":
                            s = "提交成功！";
                            break;
                        case "2":
                            s = "签名不正确！";
                            break;
                        case "3":
                            s = "服务器端数据处理失败！";
                            break;
                        case "99":
                            s = "\\n网站未在91Biz注册，请先注册网站！\\n网站推广 -> 公司基本资料";
                            break;
                        default:
                            s = "发生未知错误，请重试！";
                            break;
                    }
                    // resultstr keeps the raw code because s has been overwritten. Code 99 sends
                    // the browser to CorpBase.aspx and every other code to offerList.aspx.
                    result = "<script type=\"text/javascript\">alert(\"" + s + "\");" + ("99".Equals(resultstr) ? "document.location = \"CorpBase.aspx\";" : "document.location = \"offerList.aspx\";") + "</script>";
                }
                catch (Exception ex)
                {
                    // Exception text is JavaScript-encoded before going into the alert; the mapped
                    // messages above are fixed strings and are inserted as is.
                    result = "<script type=\"text/javascript\">alert(\"" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\");document.location = \"CorpBase.aspx\";</script>";
                }
                finally
                {
                    // Disposing in finally also releases the client when UploadData throws.
                    wc.Dispose();
                }
                
            }
            return result;            
        }
        /// <summary>
        /// 注册会员
        /// </summary>
        public string Register()
        {
            string result = string.Empty;
            string url = System.Configuration.ConfigurationManager.AppSettings["GateWay"];
            string pString = "";
            int metier;
            // A missing or non-numeric slMetier leaves metier at 0, which is what gets sent.
            int.TryParse(HttpContext.Current.Request["slMetier"], out metier);
            SortedDictionary<string, string> param = new SortedDictionary<string, string>();
            // Each field is URL-decoded here and then URL-encoded again in the join loop, so the
            // signature covers the encoded form.
            param.Add("tbCompany", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbCompany"]));//公司名称
            param.Add("slMetier", metier.ToString());//经营模式
            param.Add("tbContact", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbContact"]));//联系人
            param.Add("SmtpMail", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["SmtpMail"]));//联系人邮箱
            param.Add("tbTel", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbTel"]));//电话
            param.Add("tbFax", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbFax"]));//传真
            param.Add("tbAddress", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbAddress"]));//地址
            param.Add("About", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["About"]));//公司简介
            param.Add("tbKeyword", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbKeyword"]));//公司关键字
            param.Add("tbPostCode", System.Web.HttpUtility.UrlDecode(HttpContext.Current.Request["tbPostCode"]));//邮编
            param.Add("host", HttpContext.Current.Request.Url.Host);//域名
            foreach (KeyValuePair<string, string> kp in param)
            {
                pString = pString + kp.Key + "=" + System.Web.HttpUtility.UrlEncode(kp.Value) + "&";
            }
            // This is the same signing rule as Delete; while the site has no LoginSign yet, the
            // hash covers only the parameters.
            pString = pString + "Sign=" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(pString.Remove(pString.LastIndexOf("&"), 1) + Common.GetSiteInfo().GetString("LoginSign"), "MD5");

            byte[] b = Encoding.UTF8.GetBytes(pString);
            WebClient wc = new WebClient();

            try
            {
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");//采取POST方式必须加的header，如果改为GET方式的话就去掉这句话即可
                string result1 = Encoding.UTF8.GetString(wc.UploadData(url, "POST", b));
                // The reply is read as "code,sign"; a reply with no comma yields a single element
                // holding the whole code.
                string[] r = result1.Split(',');
                // The returned sign is stored only when the reply has exactly two parts and the
                // site's LoginSign is still empty, so an existing sign is never replaced. Single
                // quotes in it are doubled for the SQL literal.
                if (r.Length == 2 && string.IsNullOrEmpty(Common.GetSiteInfo().GetString("LoginSign")))
                {
                    Velleto.Db.DbLib ldl = Common.GetDbLib();
                    try
                    {
                        ldl.ExecuteNonQuery(string.Format("update tbl_Site set LoginSign='{0}' where SiteID={1}", r[1].Replace("'", "''"), Common.GetSiteInfo().GetInt("SiteID")));
                    }
                    finally
                    {
                        // The connection is closed even if the update throws; that exception then
                        // reaches the outer catch and is shown in the alert.
                        ldl.Close();
                    }
                }
                wc.Dispose();
                switch (r[0])
                {
                    case "0":
                        result1 = "数据提交不完整！";
                        break;
                    case "1":
                        result1 = "提交成功！";
                        break;
                    case "2":
                        result1 = "签名不正确！";
                        break;
                    case "3":
                        result1 = "服务器端数据处理失败！";
                        break;
                    case "99":
                        result1 = "\\n网站未在91Biz注册，请先注册网站！\\n网站推广 -> 公司基本资料";
                        break;
                    default:
                        result1 = "发生未知错误！";
                        break;
                }
                // Every reply code, including 99, redirects to CorpBase.aspx.
                result = "<script type=\"text/javascript\">alert(\"" + result1 + "\");document.location = \"CorpBase.aspx\";</script>";
            }
            catch (Exception ex)
            {
                result = "<script type=\"text/javascript\">alert(\"" + HttpUtility.JavaScriptStringEncode(ex.Message) + "\");document.location = \"CorpBase.aspx\";</script>";
            }
            finally
            {
                wc.Dispose();
            }

            return result;
        }

        /// <summary>
        ///SynNews
        /// </summary>
        /// <param name="nid">新闻ID</param>
        public string SynNews(int nid)
        {
            // Every non-word character is removed, including spaces and punctuation, before the
            // title and author are sent.
            string title = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["tbTitle"], @"[^\w]", "");
            string author = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["tbAuthor"], @"[^\w]", "");
            // The body is Base64-encoded from UTF-8 and then URL-encoded, because Base64 output
            // can contain +, / and =, which have meaning in a form body.
            string content = System.Web.HttpUtility.UrlEncode(System.Convert.ToBase64String(Encoding.UTF8.GetBytes(HttpContext.Current.Request["tbContent"])));
            // Keywords and description keep only word characters, dot, underscore and comma, and
            // are then cut to their first 200 characters.
            string newskeyword = string.IsNullOrEmpty(HttpContext.Current.Request["articlekeyword"]) ? "" : System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["articlekeyword"], @"[^\w._,]", ""); ;
            newskeyword = newskeyword.Length > 200 ? newskeyword.Substring(0, 200) : newskeyword;
            string newsdesc = string.IsNullOrEmpty(HttpContext.Current.Request["articledesc"]) ? "" : System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["articledesc"], @"[^\w._,]", "");
            newsdesc = newsdesc.Length > 200 ? newsdesc.Substring(0, 200) : newsdesc;
            SortedDictionary<string, string> param = new SortedDictionary<string, string>();
            param.Add("title", title);
            param.Add("author", author);
            param.Add("content", content);
            param.Add("keyword", newskeyword);
            param.Add("desc", newsdesc);
            param.Add("nid", nid.ToString());
            param.Add("host", HttpContext.Current.Request.Url.Host);
            string pString = "";
            foreach (KeyValuePair<string, string> kp in param)
            {
                pString = pString + kp.Key + "=" + kp.Value + "&";
            }
            // This is the same signing rule as Delete: sorted pairs without the last ampersand,
            // plus LoginSign, hashed with MD5.
            pString = pString + "Sign=" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(pString.Remove(pString.LastIndexOf("&"), 1) + Common.GetSiteInfo().GetString("LoginSign"), "MD5");
            byte[] b = Encoding.UTF8.GetBytes(pString);
            WebClient wc = new WebClient();
            string result = "";
            try
            {
                string url = System.Configuration.ConfigurationManager.AppSettings["GateWay"];
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");//采取POST方式必须加的header，如果改为GET方式的话就去掉这句话即可
                result = Encoding.UTF8.GetString(wc.UploadData(url, "POST", b));
                wc.Dispose();
                // Each message starts with a literal backslash-n, which a JavaScript string
                // literal reads as a line break.
                switch (result)
                {
                        //返回结果代码：
                        //0  数据提交不完整
                        //1  提交成功
                        //2  签名不正确
                        //3  服务器端数据处理失败
                    case "0":
                        result = "\\n数据提交不完整！";
                        break;
                    case "1":
                        result = "\\n同步至91Biz成功！";
                        break;
                    case "2":
                        result = "\\n同步签名不正确！";
                        break;
                    case "3":
                        result = "\\n(同步)服务器端数据处理失败！";
                        break;
                    case "99":
                        result = "\\n网站未在91Biz注册，请先注册网站！\\n网站推广 -> 公司基本资料";
                        break;
                    default:
                        result = "\\n发生未知错误，请重试！";
                        break;
                }
            }
            catch (Exception el)
            {
                // On failure the raw exception message is returned, with no backslash-n prefix and
                // no JavaScript encoding.
                result = el.Message;
            }
            finally
            {
                wc.Dispose();
            }
            return result;
        }
        /// <summary>
        /// SynProduct
        /// </summary>
        /// <param name="pid">企业产品ID</param>
        public string SynProduct(int pid)
        {
            string pname = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["tbName"], @"[^\w]", "");
            // The product body is Base64-encoded here and URL-encoded later, when it is added to
            // the parameters.
            string content = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(HttpContext.Current.Request["tbContent"]));
            decimal price;
            // A missing or unparsable price is sent as 0.
            decimal.TryParse(HttpContext.Current.Request["tbPrice"], out price);
            string model = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["tbModel"], @"[^\w._,]", "");
            string keyword = string.IsNullOrEmpty(HttpContext.Current.Request["tbProKeyword"]) ? "" : System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["tbProKeyword"], @"[^\w._,]", ""); ;
            keyword = keyword.Length > 200 ? keyword.Substring(0, 200) : keyword;
            string description = string.IsNullOrEmpty(HttpContext.Current.Request["tbProDesc"]) ? "" : System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["tbProDesc"], @"[^\w._,]", "");
            description = description.Length > 200 ? description.Substring(0, 200) : description;
            string bigimgs = "";
            // Filenames are filtered to word characters, dot, underscore and comma, then split on
            // commas; empty pieces, such as those from doubled commas, are skipped below.
            string[] bigimgfiles = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["Bigimgfile"], @"[^\w._,]", "").Split(',');
            foreach (string bigimgfile in bigimgfiles)
            {
                if (!string.IsNullOrEmpty(bigimgfile))
                {
                    bigimgs += string.Format("http://{0}/comdata/{1}/product/{2},", HttpContext.Current.Request.Url.Host, Common.GetSiteInfo().GetInt("SiteID"), bigimgfile);
                }
            }
            // The trailing comma is dropped; when no file survived, the list stays empty.
            bigimgs = bigimgs.LastIndexOf(',') > -1 ? bigimgs.Substring(0, bigimgs.Length - 1) : bigimgs;
            // The joined list is URL-encoded so its colons, slashes and commas travel as one form
            // value.
            bigimgs = System.Web.HttpUtility.UrlEncode(bigimgs);
            string smallimgs = "";
            string[] smallimgfiles = System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["Smallimgfile"], @"[^\w._,]", "").Split(',');
            foreach (string smallimgfile in smallimgfiles)
            {
                if (!string.IsNullOrEmpty(smallimgfile))
                {
                    smallimgs += string.Format("http://{0}/comdata/{1}/product/{2},", HttpContext.Current.Request.Url.Host, Common.GetSiteInfo().GetInt("SiteID"), smallimgfile);
                }
            }
            smallimgs = smallimgs.LastIndexOf(',') > -1 ? smallimgs.Substring(0, smallimgs.Length - 1) : smallimgs;
            smallimgs = System.Web.HttpUtility.UrlEncode(smallimgs);
            // The class ids keep only digits and are empty when the field is absent.
            string fClass = string.IsNullOrEmpty(HttpContext.Current.Request["fClass"]) ? "" : System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["fClass"], @"[^\d]", ""); ;
            string sClass = string.IsNullOrEmpty(HttpContext.Current.Request["sClass"]) ? "" : System.Text.RegularExpressions.Regex.Replace(HttpContext.Current.Request["sClass"], @"[^\d]", ""); ;
            SortedDictionary<string, string> param = new SortedDictionary<string, string>();
            param.Add("price", price.ToString());
            param.Add("model", model);
            param.Add("fClass", fClass);
            param.Add("sClass", sClass);
            param.Add("pname", pname);
            param.Add("content", System.Web.HttpUtility.UrlEncode(content));
            param.Add("keyword", keyword);
            param.Add("description", description);
            param.Add("BigImg", bigimgs);
            param.Add("SmallImg", smallimgs);
            param.Add("host", HttpContext.Current.Request.Url.Host);
            // Keys sort to fixed positions whatever order they are added in, so adding this one
            // last does not change the signed string.
            param.Add("ProductID", pid.ToString());
            string pString = "";
            foreach (KeyValuePair<string, string> kp in param)
            {
                pString = pString + kp.Key + "=" + kp.Value + "&";
            }
            // This uses the same signing rule as the other methods, computed over the already
            // encoded content and image lists.
            pString = pString + "Sign=" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(pString.Remove(pString.LastIndexOf("&"), 1) + Common.GetSiteInfo().GetString("LoginSign"), "MD5");
            byte[] b = Encoding.UTF8.GetBytes(pString);
            WebClient wc = new WebClient();
            string result = "";
            try
            {
                string url = System.Configuration.ConfigurationManager.AppSettings["GateWay"];
                wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");//采取POST方式必须加的header，如果改为GET方式的话就去掉这句话即可
                result = Encoding.UTF8.GetString(wc.UploadData(url, "POST", b));
                wc.Dispose();
                //0  数据提交不完整
                //1  提交成功
                //2  签名不正确
                //3  服务器端数据处理失败
                switch (result)
                {
                    case "0":
                        result = "\\n数据提交不完整！";
                        break;
                    case "1":
                        result = "\\n同步至91Biz成功！";
                        break;
                    case "2":
                        result = "\\n同步签名不正确！";
                        break;
                    case "3":
                        result = "\\n(同步)服务器端数据处理失败！";
                        break;
                    case "99":
                        result = "\\n网站未在91Biz注册，请先注册网站！\\n网站推广 -> 公司基本资料";
                        break;
                    default:
                        result = "\\n发生未知错误，请重试！";
                        break;
                }
            }
            catch (Exception el)
            {
                // As in SynNews, the raw exception message is returned without the backslash-n
                // prefix or any encoding.
                result = el.Message;
            }
            finally
            {
                wc.Dispose();
            }
            return result;
        }

    }
}
