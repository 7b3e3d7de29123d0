/*
 * Holds a site module's settings in one string-keyed table filled from a tbl_Modules row. Extra
 * settings live in an XML Params column, which Init unpacks into Param_-prefixed keys and Save
 * packs back. Load fetches the row by ID and hands it to Init, and the typed properties read and
 * write that same table, turning missing values into 0 or empty strings. For rendering,
 * SetPublicTplVars fills a parser context with title, border and data adapter values, and
 * RenderAct turns a template plus such a context into HTML, returning an error block rather than
 * throwing. MBanner is a plain image-and-link pair.
 */
namespace SiteBuilder.Modules
{
    using Activa.LazyParser;
    using Activa.SharpTemplate;
    using Velleto.Common;
    using Velleto.Db;
    using SiteBuilder;
    using SiteBuilder.Web;
    using System;
    using System.Collections;
    using System.Data;
    using System.Text;
    using System.Web;
    using System.Xml;

    public class MBanner
    {
        private string _Image;
        private string _Link;

        public string Image
        {
            get
            {
                return this._Image;
            }
            set
            {
                this._Image = value;
            }
        }

        public string Link
        {
            get
            {
                return this._Link;
            }
            set
            {
                this._Link = value;
            }
        }
    }

    public abstract class ModuleAbstract
    {
        /// <summary>
        /// Every persisted value, keyed either by column name or by Param_ plus an XML element
        /// name; all properties below are views onto this one table.
        /// </summary>
        private Hashtable _ModuleInfo;

        protected ModuleAbstract()
        {
            this._ModuleInfo = new Hashtable();
        }

        /// <summary>
        /// Emits each Param_ entry as an element named by the key minus its six-character prefix,
        /// with the value in CDATA, so Param_Count = 10 becomes
        /// &lt;Count&gt;&lt;![CDATA[10]]&gt;&lt;/Count&gt;. Element order follows the Hashtable and
        /// is not fixed. This is the inverse of the Params parsing in Init.
        /// </summary>
        public string GetParamsXml()
        {
            string strXml = "<?xml version='1.0' encoding='gb2312'?><Params>";
            foreach (string key in this.ModuleInfo.Keys)
            {
                if (key.StartsWith("Param_"))
                {
                    string elem = key.Substring(6);
                    strXml = strXml + "<" + elem + "><![CDATA[" + this.ModuleInfo[key] + "]]></" + elem + ">\r\n";
                }
            }
            return (strXml + "</Params>");
        }

        /// <summary>
        /// Copies every column of the row into ModuleInfo, then adds one Param_ key per child of
        /// the Params root element, holding its inner text; a later child with the same name
        /// overwrites an earlier one.
        /// </summary>
        protected void Init(DataRow modleInfo)
        {
            foreach (DataColumn c in modleInfo.Table.Columns)
            {
                this.ModuleInfo[c.ColumnName] = modleInfo[c];
            }
            // Appending "" turns null or DBNull into an empty string, so one emptiness test covers
            // both.
            string Params = this.ModuleInfo["Params"] + "";
            if (Params != "")
            {
                try
                {
                    XmlDocument xdoc = new XmlDocument();
                    // With no resolver set, the parser does not fetch external DTDs or entities.
                    xdoc.XmlResolver = null;
                    // Control characters are replaced first so that LoadXml does not reject them.
                    xdoc.LoadXml(this.ReplaceControlChars(Params));
                    foreach (XmlNode xn in xdoc.DocumentElement.ChildNodes)
                    {
                        this.ModuleInfo["Param_" + xn.Name] = xn.InnerText;
                    }
                }
                catch (Exception ex)
                {
                    // Any parse failure is rethrown with the module ID and the full text of the
                    // original exception in the message.
                    throw new Exception("加载模块 " + modleInfo["ModuleID"] + " 出错：" + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Exactly one matching row is required; zero or several rows throw before anything is
        /// loaded into ModuleInfo.
        /// </summary>
        protected void Load(DbLib db, int ModleID)
        {
            string Sql = "select * from tbl_Modules where ModuleID = " + ModleID;
            DataTable dtModule = db.GetData(Sql);
            if (dtModule.Rows.Count == 1)
            {
                this.Init(dtModule.Rows[0]);
            }
            else
            {
                throw new Exception("Can not found modle " + ModleID);
            }
        }

        private string ReplaceControlChars(string Xml)
        {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < Xml.Length; i++)
            {
                char c = Xml[i];
                int Code = c;
                if (((Code >= 0) && (Code <= 8)) || ((((Code >= 11) && (Code <= 12)) || ((Code >= 14) && (Code <= 0x20)))))
                {
                    // The format string has no placeholder, so only one space is appended and Code
                    // is not used.
                    ret.AppendFormat(" ", Code);
                }
                else
                {
                    ret.Append(c);
                }
            }
            return ret.ToString();
        }

        public abstract string Render(string tpldata, SiteDataAdapter dataAdapter);
        /// <summary>
        /// A null or blank template is swapped for "..." so the engine always gets non-empty input,
        /// and any exception is returned as a red HTML block holding the exception and the template
        /// instead of being thrown.
        /// </summary>
        public string RenderAct(ParserContext context, string tplstring)
        {
            try
            {
                SharpTemplate act = new SharpTemplate<Activa.SharpTemplate.Config.ProMeshHtml>();
                if ((tplstring == null) || (tplstring.Trim() == ""))
                {
                    tplstring = "...";
                }
                return act.Render(act.Parse(tplstring), context);
            }
            catch (Exception ex)
            {
                return ("<font color='red'><b>Render Module Error:</b> " + ex.ToString() + "<hr>" + tplstring + "</font>");
            }
        }

        /// <summary>
        /// Works on a copy of ModuleInfo, so the live table keeps its ModuleID and Param_ keys
        /// after saving.
        /// </summary>
        public void Save(DbLib db)
        {
            // Read before the clone because the ModuleType getter writes the type name into
            // ModuleInfo, which puts ModuleType into the saved copy.
            string ModuleType = this.ModuleType;
            Hashtable ht = (Hashtable) this.ModuleInfo.Clone();
            ht.Remove("ModuleID");
            ht["Params"] = this.GetParamsXml();
            // Param_ entries are already folded into the Params XML, so they are dropped as
            // separate keys.
            foreach (string key in this.ModuleInfo.Keys)
            {
                if (key.StartsWith("Param_"))
                {
                    ht.Remove(key);
                }
            }
            // ShowUrl is stored as its MD5 unless it starts with ALL, which is kept as written; a
            // null ShowUrl is hashed as an empty string.
            if (!(ht["ShowUrl"] + "").StartsWith("ALL"))
            {
                ht["ShowUrl"] = Cryptography.MD5(ht["ShowUrl"] + "");
            }
            // A ModuleID of 0, including a missing one, inserts a new row; any other value updates
            // the row with that ID.
            if (this.ModuleID == 0)
            {
                db.Insert("tbl_Modules", ht);
            }
            else
            {
                db.Update("tbl_Modules", ht, "ModuleID = " + this.ModuleID);
            }
        }

        /// <summary>
        /// Builds a fresh context: ShowTitle becomes true only when the stored value is above zero,
        /// and Title uses Title_en only when the current language is en and Title_en is non-empty.
        /// The result matches the context parameter RenderAct takes.
        /// </summary>
        public ParserContext SetPublicTplVars(SiteDataAdapter dataAdapter)
        {
            HttpResponse Response = HttpContext.Current.Response;
            string SiteLang = SiteBuilder.Web.Common.GetCurrentLang();
            ParserContext RenderContext = new CSharpContext();
            RenderContext.Set<bool>("ShowTitle", this.ShowTitle > 0);
            if ((SiteLang == "en") && !string.IsNullOrEmpty(this.Title_en))
            {
                RenderContext.Set<string>("Title", this.Title_en);
            }
            else
            {
                RenderContext.Set<string>("Title", this.Title);
            }
            RenderContext.Set<int>("Border", this.Border);
            RenderContext.Set<SiteDataAdapter>("DataAdapter", dataAdapter);
            return RenderContext;
        }

        public virtual string ModuleType
        {
            get
            {
                // Takes the text after the last dot of the runtime type's full name, so a subclass
                // X yields X in any namespace, and stores it in ModuleInfo as a side effect.
                string moduleType = base.GetType().FullName.Substring(base.GetType().FullName.LastIndexOf(".") + 1);
                this.ModuleInfo["ModuleType"] = moduleType;
                return moduleType;
            }
        }

        public int Border
        {
            get
            {
                // Convert.ToInt32 on the raw object gives 0 for a missing key but throws for
                // DBNull or non-numeric text, unlike the properties that prefix "0".
                return Convert.ToInt32(this.ModuleInfo["Border"]);
            }
            set
            {
                this.ModuleInfo["Border"] = value;
            }
        }

        public string Location
        {
            get
            {
                return this._ModuleInfo["Location"] + "";
            }
            set
            {
                this._ModuleInfo["Location"] = value;
            }
        }

        public int ModuleID
        {
            get
            {
                // Prefixing "0" makes null or DBNull parse as 0 and leaves digits unchanged, so 12
                // becomes "012" and then 12.
                return Convert.ToInt32("0" + this.ModuleInfo["ModuleID"]);
            }
            set
            {
                this.ModuleInfo["ModuleID"] = value;
            }
        }

        public Hashtable ModuleInfo
        {
            get
            {
                return this._ModuleInfo;
            }
        }

        public int Publish
        {
            get
            {
                return Convert.ToInt32("0" + this.ModuleInfo["Publish"]);
            }
            set
            {
                this.ModuleInfo["Publish"] = value;
            }
        }

        public string ShowUrl
        {
            get
            {
                return (this._ModuleInfo["ShowUrl"] + "");
            }
            set
            {
                this._ModuleInfo["ShowUrl"] = value;
            }
        }

        public int ShowOrder
        {
            get
            {
                return Convert.ToInt32("0" + this.ModuleInfo["ShowOrder"]);
            }
            set
            {
                this.ModuleInfo["ShowOrder"] = value;
            }
        }

        public int ShowTitle
        {
            get
            {
                // Parsed like Border, so a missing value reads as 0, which SetPublicTplVars shows
                // as a hidden title.
                return Convert.ToInt32(this.ModuleInfo["ShowTitle"]);
            }
            set
            {
                this.ModuleInfo["ShowTitle"] = value;
            }
        }

        public int SiteID
        {
            get
            {
                return Convert.ToInt32("0" + this.ModuleInfo["SiteID"]);
            }
            set
            {
                this._ModuleInfo["SiteID"] = value;
            }
        }

        public string Title
        {
            get
            {
                return (this.ModuleInfo["Title"] + "");
            }
            set
            {
                this.ModuleInfo["Title"] = value;
            }
        }

        public string Title_en
        {
            get
            {
                return (this.ModuleInfo["Title_en"] + "");
            }
            set
            {
                this.ModuleInfo["Title_en"] = value;
            }
        }
    }
}
