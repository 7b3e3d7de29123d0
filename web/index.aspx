<%@ Page Language="C#" EnableSessionState="True" %>
<%@ Import Namespace="SiteBuilder.Web" %>
<%
    // 首页：页头、联系信息、各位置的模块（由模板 index.html 调用 GetModulesHtml）、页脚，经 ResponseFilter 替换 {#变量#}
    string lang = Common.GetCurrentLang();
    Response.ContentEncoding = System.Text.Encoding.GetEncoding(lang == "big5" ? "big5" : "gb2312");
    Response.Filter = new ResponseFilter(Response.Filter, new System.Collections.Hashtable());
    Velleto.Db.DbLib db = Common.GetDbLib();
    try
    {
        Activa.LazyParser.ParserContext context = Common.ParseCommonTemplate(new Activa.LazyParser.CSharpContext());
        context.Set("DataAdapter", new SiteDataAdapter(db));
        context.Set("ContactLeft", new PageContactLeft().GetHtml());
        Activa.SharpTemplate.SharpTemplate template = new Activa.SharpTemplate.SharpTemplate<Activa.SharpTemplate.Config.ProMeshHtml>();
        Response.Write(new PageTop().GetHtml());
        Response.Write(template.Render(template.Parse(Common.GetTemplate("index.html")), context));
        Response.Write(new PageFoot().GetHtml());
    }
    finally
    {
        db.Close();
    }
%>
