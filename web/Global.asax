<%@ Application Language="C#" %>
<script runat="server">
    static System.Threading.Timer RestoreTimer;

    // 演示网站自动恢复：web.config 的 AutoRestoreSeconds 给出间隔（秒）时启动，没有则不启动
    void Application_Start(object sender, EventArgs e)
    {
        int seconds;
        if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings["AutoRestoreSeconds"], out seconds) && seconds > 0)
        {
            RestoreTimer = new System.Threading.Timer(state =>
            {
                // 恢复代码读取 HttpContext.Current：计时器线程给它一个自己的请求上下文
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(System.IO.TextWriter.Null));
                SiteBuilder.Web.AutoRestore.DoRestore();
            }, null, seconds * 1000, seconds * 1000);
        }
    }
</script>
