/*
 * Renders a QR-code block from the module's stored settings: a caption in two languages and an
 * image path. Render first expands each caption as a template of its own, then picks one by the
 * current language. It puts that caption and an image tag into the template context, then renders
 * the caller's template with them.
 */
namespace SiteBuilder.Modules
{
    using Velleto.Db;
    using SiteBuilder.Web;
    using System.Data;

    public class ModuleQRCode : ModuleAbstract
    {
        public string Param_ImagePath
        {
            get
            {
                return base.ModuleInfo["Param_ImagePath"].ToString();
            }
            set
            {
                base.ModuleInfo["Param_ImagePath"] = value;
            }
        }

        public string Param_Text
        {
            get
            {
                // Appending an empty string turns a null caption into "", so Render always gets a
                // string to expand.
                return base.ModuleInfo["Param_Text"] + "";
            }
            set
            {
                base.ModuleInfo["Param_Text"] = value;
            }
        }

        public string Param_Text_en
        {
            get
            {
                return base.ModuleInfo["Param_Text_en"] + "";
            }
            set
            {
                base.ModuleInfo["Param_Text_en"] = value;
            }
        }

        public string Param_Url
        {
            get
            {
                return base.ModuleInfo["Param_Url"].ToString();
            }
            set
            {
                base.ModuleInfo["Param_Url"] = value;
            }
        }

        public ModuleQRCode()
        {
        }

        public ModuleQRCode(DbLib db, int ModleID)
        {
            this.Load(db, ModleID);
        }

        public ModuleQRCode(DataRow modleInfo)
        {
            this.Init(modleInfo);
        }

        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            var parserContext = this.SetPublicTplVars(dataAdapter);
            // Both captions are expanded with the same context before the language check, so
            // either one may itself contain template variables.
            string text = this.RenderAct(parserContext, this.Param_Text);
            string textEn = this.RenderAct(parserContext, this.Param_Text_en);
            // Only the exact value "en" selects the English caption. Any other language falls back
            // to the default caption, and both go under the same name, Param_Text.
            if (Common.GetCurrentLang() == "en")
            {
                parserContext.Set<string>("Param_Text", textEn);
            }
            else
            {
                parserContext.Set<string>("Param_Text", text);
            }
            // Example: an image path of /img/qr.png becomes <img src="/img/qr.png"/> under the
            // template variable ImagePath.
            parserContext.Set<string>("ImagePath", string.Format("<img src=\"{0}\"/>", this.Param_ImagePath));
            return this.RenderAct(parserContext, tpldata);
        }
    }
}
