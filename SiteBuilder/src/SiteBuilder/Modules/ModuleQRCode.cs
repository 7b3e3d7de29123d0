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
                string str = base.ModuleInfo["Param_ImagePath"].ToString();
                return str;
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
                string str = base.ModuleInfo["Param_Text"] + "";
                return str;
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
                string str = base.ModuleInfo["Param_Text_en"] + "";
                return str;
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
                string str = base.ModuleInfo["Param_Url"].ToString();
                return str;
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
            string str = this.RenderAct(parserContext, this.Param_Text);
            string re = this.RenderAct(parserContext, this.Param_Text_en);
            var lang = Common.GetCurrentLang();
            if (lang == "en")
            {
                parserContext.Set<string>("Param_Text", re);
            }
            else
            {
                parserContext.Set<string>("Param_Text", str);
            }
            parserContext.Set<string>("ImagePath", string.Format("<img src=\"{0}\"/>", this.Param_ImagePath));
            string str1 = this.RenderAct(parserContext, tpldata);
            return str1;
        }
    }
}
