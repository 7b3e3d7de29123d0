namespace SiteBuilder.Modules
{
    using Velleto.Db;
    using SiteBuilder;
    using SiteBuilder.Web;
    using System;
    using System.Data;
    using System.IO;
    using System.Text;
    using System.Xml;

    public class ModuleSlides : ModuleAbstract
    {
        public int Param_AutoPlayTime
        {
            get
            {
                // The "0" prefix makes a missing value read as 0; numeric properties in this class
                // follow the same rule.
                return Convert.ToInt32("0" + this.ModuleInfo["Param_AutoPlayTime"]);
            }
            set
            {
                this.ModuleInfo["Param_AutoPlayTime"] = value;
            }
        }

        public string Param_BtnSetMargin
        {
            get
            {
                return this.ModuleInfo["Param_BtnSetMargin"] + "";
            }
            set
            {
                this.ModuleInfo["Param_BtnSetMargin"] = value;
            }
        }

        public string Param_ChangImageMode
        {
            get
            {
                return this.ModuleInfo["Param_ChangImageMode"] + "";
            }
            set
            {
                this.ModuleInfo["Param_ChangImageMode"] = value;
            }
        }

        public int Param_Height
        {
            get
            {
                return Convert.ToInt32("0" + this.ModuleInfo["Param_Height"]);
            }
            set
            {
                this.ModuleInfo["Param_Height"] = value;
            }
        }

        public string Param_IsShowBtn
        {
            get
            {
                return this.ModuleInfo["Param_IsShowBtn"] + "";
            }
            set
            {
                this.ModuleInfo["Param_IsShowBtn"] = value;
            }
        }

        public string Param_IsShowTitle
        {
            get
            {
                return this.ModuleInfo["Param_IsShowTitle"] + "";
            }
            set
            {
                this.ModuleInfo["Param_IsShowTitle"] = value;
            }
        }

        public int Param_RoundCorner
        {
            get
            {
                return Convert.ToInt32("0" + this.ModuleInfo["Param_RoundCorner"]);
            }
            set
            {
                this.ModuleInfo["Param_RoundCorner"] = value;
            }
        }

        public string Param_ScaleMode
        {
            get
            {
                return this.ModuleInfo["Param_ScaleMode"] + "";
            }
            set
            {
                this.ModuleInfo["Param_ScaleMode"] = value;
            }
        }

        public string Param_Slides
        {
            get
            {
                return this.ModuleInfo["Param_Slides"] + "";
            }
            set
            {
                this.ModuleInfo["Param_Slides"] = value;
            }
        }

        public string Param_Transform
        {
            get
            {
                return this.ModuleInfo["Param_Transform"] + "";
            }
            set
            {
                this.ModuleInfo["Param_Transform"] = value;
            }
        }

        public int Param_Width
        {
            get
            {
                return Convert.ToInt32("0" + this.ModuleInfo["Param_Width"]);
            }
            set
            {
                this.ModuleInfo["Param_Width"] = value;
            }
        }

        public string Param_WindowOpen
        {
            get
            {
                return this.ModuleInfo["Param_WindowOpen"] + "";
            }
            set
            {
                this.ModuleInfo["Param_WindowOpen"] = value;
            }
        }

        public ModuleSlides()
        {
        }

        public ModuleSlides(DbLib db, int ModuleID)
        {
            this.Load(db, ModuleID);
        }

        public ModuleSlides(DataRow moduleinfo)
        {
            this.Init(moduleinfo);
        }

        /// <summary>
        /// Param_Slides goes into channel unchanged, so it must already be a well-formed XML
        /// fragment. The style values are fixed, and only the Param_ values vary per module.
        /// </summary>
        public string GetXml()
        {
            string s = "<data><channel>";
            s += Param_Slides;
            s += "</channel><config>";
            s = s + "<roundCorner>" + Param_RoundCorner.ToString() + "</roundCorner>";
            s = s + "<autoPlayTime>" + Param_AutoPlayTime.ToString() + "</autoPlayTime>";
            s += "<isHeightQuality>false</isHeightQuality>";
            s += "<blendMode>normal</blendMode>";
            s += "<transDuration>1</transDuration>";
            s = s + "<windowOpen>" + Param_WindowOpen + "</windowOpen>";
            s = s + "<btnSetMargin>" + Param_BtnSetMargin + "</btnSetMargin>";
            s += "<btnDistance>20</btnDistance>";
            s += "<titleBgColor>0xff6600</titleBgColor>";
            s += "<titleTextColor>0xffffff</titleTextColor>";
            s += "<titleBgAlpha>.75</titleBgAlpha>";
            s += "<titleMoveDuration>1</titleMoveDuration>";
            s += "<btnAlpha>.7</btnAlpha>";
            s += "<btnTextColor>0xffffff</btnTextColor>";
            s += "<btnDefaultColor>0x1B3433</btnDefaultColor>";
            s += "<btnHoverColor>0xff9900</btnHoverColor>";
            s += "<btnFocusColor>0xff6600</btnFocusColor>";
            s = s + "<changImageMode>" + Param_ChangImageMode + "</changImageMode>";
            s = s + "<isShowBtn>" + Param_IsShowBtn + "</isShowBtn>";
            s = s + "<isShowTitle>" + Param_IsShowTitle + "</isShowTitle>";
            s = s + "<scaleMode>" + Param_ScaleMode + "</scaleMode>";
            s = s + "<transform>" + Param_Transform + "</transform>";
            s += "<isShowAbout>true</isShowAbout>";
            s = s + "<titleFont>" + Common.lg("Microsoft") + "</titleFont>";
            s += "</config></data>";
            return s;
        }

        public override string Render(string tpldata, SiteDataAdapter dataAdapter)
        {
            var parserContext = this.SetPublicTplVars(dataAdapter);
            parserContext.AddType("Common", typeof(Common));
            // Param_Slides holds sibling elements with no single root, so it is wrapped in root to
            // parse. If it is empty, the result is an empty root and no list items; malformed
            // content makes Load throw and Render fails.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>" + this.Param_Slides + "</root>";
            var bytes = Encoding.UTF8.GetBytes(xml);
            var memoryStream = new MemoryStream(bytes);
            var xmlDocument = new XmlDocument();
            // With no resolver, external DTDs and entities in the stored content are not fetched
            // during parsing.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(memoryStream);
            // The div id and the id passed to myFocus.set must match. For module 12 both are
            // "Focus12", which keeps several slide modules on one page apart.
            var stringBuilder = new StringBuilder(string.Concat(new object[]
        {
            "<script type=\"text/javascript\">myFocus.set({ id: 'Focus",
            base.ModuleID,
            "', pattern: '",
            this.Param_Transform,
            "' });</script><div lang=\"Slide\" value=\"",
            this.Param_Transform,
            "\" id=\"Focus",
            base.ModuleID,
            "\" style=\"height:",
            this.Param_Height,
            "px;width:",
            this.Param_Width,
            "px\"><div class=\"pic\"><ul>"
        }));
            // Each child of root becomes one list item.
            if (xmlDocument != null && "root".Equals(xmlDocument.DocumentElement.LocalName, StringComparison.OrdinalIgnoreCase))
            {
                foreach (XmlNode xmlNode in xmlDocument.DocumentElement.SelectSingleNode("//root").ChildNodes)
                {
                    // Every slide element needs link, image and title children; a missing one
                    // returns null, and InnerText then throws.
                    stringBuilder.AppendFormat("<li><a href=\"{0}\"><img src=\"{1}\" thumb=\"\" alt=\"{2}\" text=\"\"/></a></li>", xmlNode.SelectSingleNode("link").InnerText, xmlNode.SelectSingleNode("image").InnerText, xmlNode.SelectSingleNode("title").InnerText);
                }
            }
            // This closes the ul and the two divs opened in the prefix.
            stringBuilder.Append("</ul></div></div>");
            parserContext.Set<string>("Slides", stringBuilder.ToString());
            return this.RenderAct(parserContext, tpldata);
        }
    }
}
