/*
 * Handles admin sign-in and sign-out for the current site. OnInit attaches Page_Init, Page_Load
 * and Page_Unload. Page_Init opens the database handle that DoLogin uses and Page_Unload closes
 * it. Page_Load reads request values: any UserName value starts DoLogin, Action=Logout runs
 * DoLogout, and msg is shown HTML-encoded. A successful login stores the admin's fields in Session
 * and redirects to index.aspx, while a failed one leaves a message in lMessage.
 */
#region

using System;
using System.Configuration;
using System.Data;
using Velleto;
using Velleto.Common;
using Velleto.Db;
using SiteBuilder.Web;

#endregion

namespace SiteBuilder.Aspx
{
    /// <summary>
    ///     登陆页
    /// </summary>
    public class admin_login : System.Web.UI.Page
    {
        #region 成员变量

        /// <summary>
        /// Set in Page_Init and closed in Page_Unload, so it is only usable between those two
        /// events.
        /// </summary>
        private DbLib DbLib;
        protected global::System.Web.UI.WebControls.Label lMessage;

        #endregion

        #region 页面事件处理

        /// <summary>
        ///     页面初始化
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnInit(EventArgs e)
        {
            // The handlers must be attached before base.OnInit raises Init, or Page_Init would not
            // run and DbLib would stay null.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///     注册页面事件
        /// </summary>
        private void InitializeComponent()
        {
            Init += Page_Init;
            Load += Page_Load;
            Unload += Page_Unload;
        }

        /// <summary>
        ///     页面初始化
        /// </summary>
        /// <param name="sender">事件来源</param>
        /// <param name="e">事件参数</param>
        private void Page_Init(object sender, EventArgs e)
        {
            DbLib = Common.GetDbLib();
        }

        /// <summary>
        ///     页面卸载
        /// </summary>
        /// <param name="sender">事件来源</param>
        /// <param name="e">事件参数</param>
        private void Page_Unload(object sender, EventArgs e)
        {
            DbLib.Close();
        }

        /// <summary>
        ///     页面Load事件处理的处理
        /// </summary>
        /// <param name="sender">事件处理对象</param>
        /// <param name="e">事件参数</param>
        private void Page_Load(object sender, EventArgs e)
        {
            var UserName = Request["UserName"];
            var Password = Request["Password"];
            // Only presence is tested, so an empty UserName still runs a login attempt.
            if (UserName != null)
            {
                DoLogin(UserName, Password);
            }

            // Checked after DoLogin, so a successful login's Response.Redirect ends the request
            // before a logout could run.
            if (Request["Action"] == "Logout")
            {
                DoLogout();
            }

            if (Request["msg"] != null)
            {
                lMessage.Text = System.Web.HttpUtility.HtmlEncode(Request["msg"]);
            }
        }

        //退出注销
        public void DoLogout()
        {
            Session["SiteUserName"] = null;
            Session["SiteRealName"] = null;
            Session["SitePerms"] = null;
            Response.Redirect("/admin/");
        }

        /// <summary>
        ///     登陆验证
        /// </summary>
        public void DoLogin(string UserName, string Password)
        {
            var Site = Common.GetSiteInfo();
            // A site Status of 0 blocks every admin of that site.
            if (Site.GetInt("Status") == 0)
            {
                lMessage.Text = "<br><br>网站未生效，不能登录";
            }
            else
            {
                //MD5加密后的数字签名
                var HashKey = Request["HashKey"] + "";
                // Doubling single quotes keeps the name inside the SQL string literal, for example
                // O'Neil becomes O''Neil.
                var SafeUserName = (UserName + "").Replace("'", "''");
                //验证数字签名
                var sql = "select * from tbl_SiteAdmin where SiteID = " + Site.GetInt("SiteID") +
                          " AND UserName='" + SafeUserName + "'";
                // With no HashKey the password must match the RC2-encrypted stored value. With a
                // HashKey the password clause is left out and the signature check below decides
                // instead.
                if (HashKey == "")
                {
                    sql += "  AND Password='" + Cryptography.RC2Encrypt(Password) + "'";
                }

                var dt = DbLib.GetData(sql);
                var dr = new DataReaderEx(dt);
                // Exactly one row is required. Zero or several matches both give the
                // wrong-credentials message.
                if (dt.Rows.Count == 1)
                {
                    // The key must equal MD5 of the SiteID digits followed by the ApiPass setting;
                    // for SiteID 12 and ApiPass "k" the hashed text is "12k".
                    if ((HashKey != "") &&
                        (HashKey !=
                         Cryptography.MD5(Site.GetInt("SiteID") +
                                          ConfigurationSettings.AppSettings["ApiPass"])))
                    {
                        lMessage.Text = "<br><br>数字签名校验失败";
                    }
                    else if (dr.GetInt("Status") == 0)
                    {
                        lMessage.Text = "<br><br>用户未生效，不能登录";
                    }
                    else
                    {
                        var drUser = dt.Rows[0];
                        // The casts expect AdminID to be an int and UserName to be non-null.
                        // RealName and Perms go through + "", which turns DBNull into an empty
                        // string.
                        Session["SiteAdminID"] = (Int32)drUser["AdminID"];
                        Session["SiteUserName"] = (String)drUser["UserName"];
                        Session["SiteRealName"] = drUser["RealName"] + "";
                        Session["SitePerms"] = drUser["Perms"] + "";

                        // Runs before the redirect because Response.Redirect ends the response.
                        DbLib.ExecuteNonQuery("update tbl_SiteAdmin set LastLogin = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") +
                            "' where SiteID =" + Site.GetInt("SiteID") + " and UserName = '" + SafeUserName + "' ");
                        Response.Redirect("index.aspx");
                    }
                }
                else
                {
                    lMessage.Text = "<br><br>用户名或密码错误";
                }
            }
        }

        #endregion
    }
}
