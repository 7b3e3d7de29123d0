/*
 * Renders a login box from the current web session. It reports whether the session holds a user
 * id, along with the stored user name and a display mode taken from the module settings. The
 * caller's template is then rendered with these values.
 */
namespace SiteBuilder.Modules
{
    using Velleto.Db;
    using SiteBuilder;
    using SiteBuilder.Web;
    using System;
    using System.Data;
    using System.Web;

    public class ModuleUserLogin : ModuleAbstract
    {
        public int Param_ShowMode
        {
            get
            {
                // Prefixing "0" lets a missing or empty setting parse as 0. A stored 2 becomes
                // "02", which parses to 2, while non-digit text makes Convert.ToInt32 throw a
                // FormatException.
                return Convert.ToInt32("0" + this.ModuleInfo["Param_ShowMode"]);
            }
            set
            {
                this.ModuleInfo["Param_ShowMode"] = value;
            }
        }

        public ModuleUserLogin()
        {
        }

        public ModuleUserLogin(DbLib db, int ModleID)
        {
            this.Load(db, ModleID);
        }

        public ModuleUserLogin(DataRow modleInfo)
        {
            this.Init(modleInfo);
        }

        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            var httpContext = HttpContext.Current;
            var parserContext = this.SetPublicTplVars(dataAdapter);
            parserContext.AddType("Common", typeof(Common));
            parserContext.Set<bool>("IsLogined", httpContext.Session["WebUserID"] != null);
            parserContext.Set<string>("WebUserName", httpContext.Session["WebUserName"] + "");
            parserContext.Set<int>("Param_ShowMode", this.Param_ShowMode);
            // Any mode above 0 floats the box left, and mode 0 leaves CssFloat empty.
            parserContext.Set<string>("CssFloat", (this.Param_ShowMode > 0) ? "left" : "");
            return this.RenderAct(parserContext, tpldata);
        }
    }
}
