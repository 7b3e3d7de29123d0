/*
 * Sends SMS messages and queries the remaining message balance through an HTTP gateway, using the
 * account ID and password read from the site settings. SendMessage builds a query string with the
 * MD5 hash of the password and posts it in gb2312 through WebRequest. It then passes the reply
 * through Util.TransEncoding before returning it. GetSumSms posts a form-encoded request with
 * HttpWebRequest and returns the reply text. WebRequest is a general helper that either uploads
 * data or performs a plain read.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;
using System.IO; 	
using Velleto.Common;
//短信发送模块
namespace SiteBuilder.Web
{
    public class Sms
    {

        /// <summary>
        /// Fetched once, when the type is first used, and shared by every call in the class.
        /// </summary>
        static Velleto.Db.DataReaderEx siteInfo = Common.GetSiteInfo();


        #region 发送信息
        public static string SendMessage(string mobile, string content)
        {
            string apiURL = "http://www.72dns.com/smsadmin/Sms_Api.aspx";            //72DNS短信网关地址
            string UserId = siteInfo.GetString("SmsUserID").Trim();                   //短信网关账户
            // The gateway is given the MD5 hash of the trimmed password, not the password itself.
            string password = Velleto.Common.Cryptography.MD5(siteInfo.GetString("SmsPassword").Trim());
            Hashtable ht = new Hashtable();                             //哈希表构造Http请求的数据
            ht["message"] = content;
            ht["mobile"] = mobile;                                  //接收号码多个号码用半角逗号隔开
            string data = "";
            // Hashtable enumeration order is not fixed, so message and mobile may appear in either
            // order. Only the values are URL-encoded in gb2312; the keys are appended as they are.
            foreach (DictionaryEntry item in ht)
            {
                data += "&" + item.Key + "=" + HttpUtility.UrlEncode(item.Value.ToString(), System.Text.Encoding.GetEncoding("gb2312"));        //将哈希表转换成字符串
            }
            // The same query string is both appended to the URL and posted as the body, encoded in
            // gb2312.
            string urlstring = "?UserID=" + UserId + "&PassWord=" + password + "&action=SendSms" + data;
            byte[] data1 = System.Text.Encoding.GetEncoding("gb2312").GetBytes(urlstring);
            string result = WebRequest(apiURL + urlstring, "POST", "gb2312", data1, null, null);
            result = Util.TransEncoding("gb2312", "utf-8", result);
            return result;
        }
        #endregion
        #region 发送请求并返回信息
        public static string WebRequest(string Url, string method, string TargetUrlEncoding, byte[] data, string user, string password)
        {
            WebClient wc = new System.Net.WebClient();
            byte[] d;
            // Credentials are set only when a user name is given, and the password is used with it
            // as is.
            if (user != null)
                wc.Credentials = new NetworkCredential(user, password);

            // With data, the bytes are sent with the given method and the reply is decoded in
            // TargetUrlEncoding. Without data, the URL is opened for reading and decoded the same
            // way.
            if (data != null)
            {
                d = wc.UploadData(Url, method, data);
                return System.Text.Encoding.GetEncoding(TargetUrlEncoding).GetString(d);
            }
            else
            {
                using (StreamReader sr = new StreamReader(wc.OpenRead(Url), System.Text.Encoding.GetEncoding(TargetUrlEncoding)))
                {
                    string d1 = sr.ReadToEnd();
                    sr.Close();
                    return d1;
                }
            }
        }
        #endregion

        #region 余额查询
        public static String GetSumSms()
        {

            string apiURL = "http://www.72dns.com/smsadmin/Sms_Api.aspx";           //72DNS短信网关地址
            string UserId = siteInfo.GetString("SmsUserID").Trim();                   //短信网关账户
            string password = Velleto.Common.Cryptography.MD5(siteInfo.GetString("SmsPassword").Trim());
            string readline = "";
            string ret = "";
            string postdata = "UserID=" + UserId
                            + "&PassWord=" + password + "&action=CheckSumSms";
            // The body is plain ASCII bytes, and ContentLength must equal their count before the
            // request stream is written.
            byte[] postdatabytes = System.Text.ASCIIEncoding.ASCII.GetBytes(postdata);
            HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(apiURL);
            request.Method = "POST";                                            //采用POST方式提交数据
            request.ContentType = "application/x-www-form-urlencoded";          //设置提交方式
            request.ContentLength = postdatabytes.Length;                       //POST数据长度

            // The using block closes the request stream before GetResponse is called, so the full
            // body is written before the reply is requested.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(postdatabytes, 0, postdatabytes.Length);

            }
            using WebResponse wr = request.GetResponse();
            //接收返回值
            Stream s = wr.GetResponseStream();
            using StreamReader sr = new StreamReader(s, System.Text.Encoding.Default);
            // Lines are decoded with the system default encoding and joined without their line
            // breaks, so a multi-line reply comes back as one string.
            while ((readline = sr.ReadLine()) != null)
            {
                ret = ret + readline;
            }
            s.Close();

            return ret;

        }

        #endregion

    }
}
