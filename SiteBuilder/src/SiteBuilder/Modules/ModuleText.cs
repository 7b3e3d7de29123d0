/*
 * Renders a bilingual text block. The module's stored default text and English text are each
 * expanded as templates, and the one matching the current language is set as Param_Text. The
 * caller's template is then rendered with that value.
 */
namespace SiteBuilder.Modules
{
    using Velleto.Db;
    using SiteBuilder.Web;
    using System.Data;

    public class ModuleText : ModuleAbstract
    {
        public string Param_Text
        {
            get
            {
                // Appending an empty string turns a null setting into "", so RenderAct is always
                // handed a string.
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

        public ModuleText()
        {
        }

        public ModuleText(DbLib db, int ModleID)
        {
            this.Load(db, ModleID);
        }

        public ModuleText(DataRow modleInfo)
        {
            this.Init(modleInfo);
        }

        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            var parserContext = this.SetPublicTplVars(dataAdapter);
            string text = this.RenderAct(parserContext, this.Param_Text);
            string textEn = this.RenderAct(parserContext, this.Param_Text_en);
            // Only "en" picks the English text. Every other language value, including a null one,
            // uses the default text.
            if (Common.GetCurrentLang() == "en")
            {
                parserContext.Set<string>("Param_Text", textEn);
            }
            else
            {
                parserContext.Set<string>("Param_Text", text);
            }
            return this.RenderAct(parserContext, tpldata);
        }
    }
}
