/*
 * Builds a downloadable zip of the running site, with its data moved into a file database.
 * Page_Init opens the source database and loads the site row. Page_Load checks the SiteAdm
 * permission and caches SiteID. ExportClick runs DoExport, which checks or issues the site's
 * fSNProd serial, copies the site tree into a staging folder, rewrites web.config for the OLE DB
 * driver, copies the site's data and skins, and fills App_Data\Database.cs through ReCreDB.
 * ReCreDB first calls CopyTable to rebuild every table's schema from SQL Server catalog queries
 * and then copies this site's rows. Older zips for the site are then deleted, the staging folder
 * is zipped and removed, and a link is shown.
 */
#region

using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using Velleto;
using Velleto.Common;
using Velleto.Db;
using SiteBuilder.Web;
using SiteBuilder.Web.SiteAdmin;
using SharpZipLib;

#endregion

namespace SiteBuilder.Aspx
{
    public class export : System.Web.UI.Page
    {
        /// <summary>
        /// Receives either the error text from ExportClick or the download link.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label lbResult;
        /// <summary>
        /// Source database handle, opened in Page_Init and closed in Page_Unload. ReCreDB and
        /// CopyTable read schema and rows through it.
        /// </summary>
        private DbLib dblib;
        /// <summary>
        /// Current site row. It supplies SiteID, Skin, DomainName2, ExTime and the serial fields.
        /// </summary>
        private DataReaderEx Site;
        /// <summary>
        /// Assigned in Page_Load, so DoExport depends on running after Load, as a postback click
        /// handler does.
        /// </summary>
        private int SiteID;

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Init += Page_Init;
            Load += Page_Load;
            Unload += Page_Unload; 
        }

        private void Page_Init(object sender, EventArgs e)
        {
            dblib = Common.GetDbLib();
            Site = Common.GetSiteInfo();
        }

        private void Page_Unload(object sender, EventArgs e)
        {
            dblib.Close();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            Security.CheckPerm("SiteAdm");
            SiteID = Site.GetInt("SiteID");
        }

        /// <summary>
        /// Any exception from the export is shown with its message and stack trace instead of
        /// propagating.
        /// </summary>
        public void ExportClick(object sender, EventArgs e)
        {
            try
            {
                DoExport();
            }
            catch (Exception ex)
            {
                lbResult.Text = "导出网站出错：" + ex.Message + "<hr>" + ex.StackTrace;
            }
        }

        public void DoExport()
        {
            var fSNProd = Site.GetString("fSNProd");
            var fIDProd = Site.GetInt("fIDProd");
            var DomainName2 = Site.GetString("DomainName2");
            // For every fIDProd except 3199 the domain and serial are checked before copying.
            // Product 3199 goes straight to the copy.
            if (fIDProd != 3199)
            {
                if (DomainName2 == "")
                {
                    lbResult.Text = "<font color='red'><b>检查到您的网站所绑定的域名不同步，请联系我司客服帮助解决！</b></font>";
                    return;
                }
                // When GetSNInfo returns null for the stored serial, a new one is built from
                // DomainName2 and the expiry date. It is saved with the domain, and later exports
                // then test against it.
                var SNInfo = RandNum.GetSNInfo(fSNProd);
                if (SNInfo == null)
                {
                    fSNProd = "";
                    var XRan = "1";
                    // Both bounds are strict, so only 3103 through 3109 get "2". For example, 3102
                    // and 3110 keep "1".
                    if (fIDProd > 3102 && fIDProd < 3110)
                    {
                        XRan = "2";
                    }
                    var f = Site.GetDateTime("ExTime");
                    // Only the date part of ExTime goes into the serial.
                    var date = f.ToString("yyyy-MM-dd");
                    fSNProd = RandNum.CreRan(DomainName2 + ",.sitehost.example", XRan, date);
                    dblib.ExecuteNonQuery("Update tbl_Site set fSNProd = '" + fSNProd +
                                          "' , OriDN = '" + Site.GetString("DomainName2") + "' ,  SNCrTime = '" +
                                          DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where SiteID = " + SiteID);
                }
                else
                {
                    // An existing serial that does not match the current domain stops the export
                    // with nothing copied.
                    if (!SNInfo.CheckDomain(DomainName2))
                    {
                        lbResult.Text = "<font color='red'><b>对不起，您已经更改过网站所绑定的域名，并且在更改域名之前，已经成功执行过导出网站操作。</b></font>";
                        return;
                    }
                }
            }

            // Two levels above this page is the site root. A trailing backslash is ensured before
            // "export\" is appended.
            var ExportDir = new DirectoryInfo(Server.MapPath("../../")).FullName;
            if (!ExportDir.EndsWith("\\"))
            {
                ExportDir += "\\";
            }
            ExportDir += "export\\";

            // Per-site staging folder, for example export\w12\ for SiteID 12.
            var ExportFile = ExportDir + "w" + SiteID + @"\";
            // Comma-separated exclusions passed to CopyFolder. comdata and skin are excluded here
            // so that only this site's data and the chosen skins are copied in below.
            var RelExcept = "/72ad,/aspnet_merge,/App_Code_C,/export,/logs/,/skin/,/comdata,/ReStoreDemoData,/RECYCLER,/OldSkin";
            RelExcept += ",/admin/FileManager,/admin/site/export.aspx,/admin/site/skin,.bat,sn.config,.bak,.old,Thumbs.db";
            RelExcept += ",/template/remote_download.aspx";
            //复制网站
            Util.CopyFolder(Server.MapPath("../../"), ExportFile, true, RelExcept);
            // Each appSettings key edited below must exist in the copied web.config. Otherwise
            // SelectSingleNode returns null, SetAttribute throws, and ExportClick reports the
            // error.
            var xml = new XmlDocument();
            xml.Load(ExportFile + "web.config");

            var xe = (XmlElement) xml.SelectSingleNode("/configuration/appSettings/add[@key='DbDriver']");
            xe.SetAttribute("value", "OleDbDriver");
            xe = (XmlElement) xml.SelectSingleNode("/configuration/appSettings/add[@key='DbConnString']");
            // |DataDirectory| resolves to App_Data in ASP.NET, which is where the database file is
            // created further down.
            xe.SetAttribute("value", @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\database.cs");
            xe = (XmlElement)xml.SelectSingleNode("/configuration/appSettings/add[@key='SysDomain']");
            xe.SetAttribute("value", "domains.example");
            xe = (XmlElement)xml.SelectSingleNode("/configuration/appSettings/add[@key='SN']");
            // The serial and API credentials are blanked in the copy; the serial is instead
            // written into tbl_Site by ReCreDB.
            xe.SetAttribute("value", "");
            xe = (XmlElement) xml.SelectSingleNode("/configuration/appSettings/add[@key='ApiUser']");
            xe.SetAttribute("value", "");
            xe = (XmlElement) xml.SelectSingleNode("/configuration/appSettings/add[@key='ApiPass']");
            xe.SetAttribute("value", "");
            xe = (XmlElement)xml.SelectSingleNode("/configuration/appSettings/add[@key='CtlPanelHost']");
            xe.SetAttribute("value", "");
            xml.Save(ExportFile + "web.config");
            // Only this site's own comdata subfolder is included.
            Util.CopyFolder(Server.MapPath("../../comdata/" + SiteID),
                            ExportFile + "comdata\\" + SiteID, true, null);
            //复制当前正在使用的模版到执行指定的目录中，以保证导出时使用的是正确的模版
            Util.CopyFolder(Server.MapPath("../../skin/" + Common.GetSkin()),
                            ExportFile + "skin\\" + "default", true, null);
            //复制10个主模版
            var dt = dblib.GetData("select top 10 SkinID from tbl_Skin where SkinType=1 and SkinID <> '" +
                                   Site.GetString("Skin") + "' order by SkinID desc");
            // Up to ten other main skins, matching the tbl_Skin rows ReCreDB copies. A failed copy
            // is ignored so that a missing skin folder does not abort the export.
            foreach (DataRow dr in dt.Rows)
            {
                try
                {
                    Util.CopyFolder(Server.MapPath("../../skin/" + dr["SkinID"]),
                                    ExportFile + "skin\\" + dr["SkinID"], true, null);
                }
                catch
                {
                }
            }
            //复制模版的模块索引文件
            Util.CopyFolder(Server.MapPath("../../skin/modules"), ExportFile + "skin\\modules", true, null);
            //生成模块和数据模版设计文件入口
            var skinindex = "<%@ Page Language='C#' %><% Response.Redirect(\"ManaSkin.aspx\");%>";
            // The copied skin.aspx only redirects to ManaSkin.aspx.
            Util.WriteFile(ExportFile + "admin\\site\\skin.aspx", skinindex);
            // AutoWeb.mdb must already exist in the export folder. It is the template copied over
            // App_Data\Database.cs, with overwrite, before ReCreDB fills it.
            var CreFile = ExportDir + "AutoWeb.mdb";
            var CreFile2 = ExportFile + @"App_Data\Database.cs";

            //生成内容数据库
            Util.CreateDirs(ExportFile + "App_Data");
            File.Copy(CreFile, CreFile2, true);
            // The serial passed here is the stored one, or the one just created above.
            ReCreDB(CreFile2, fSNProd);

            //删除导出文件
            var zips = Directory.GetFileSystemEntries(ExportDir, @"w" + SiteID + "_*.zip");
            // Removes earlier zips for this site, such as w12_ab3xq.zip, so only the new one
            // remains.
            foreach (var zip in zips)
            {
                File.Delete(zip);
            }

            // The same cleanup, run against the path mapped from ../../export/.
            zips = Directory.GetFileSystemEntries(Server.MapPath("../../export/"), @"w" + SiteID + "_*.zip");
            foreach (var zip in zips)
            {
                File.Delete(zip);
            }
            //压缩文件
            var ExportZip = ExportDir + "w" + SiteID + "_" + Util.GetRandomString(5) + ".zip";
            // The zip name gets five random characters, for example w12_k9d2a.zip, so each export
            // produces a different link.
            ZipClass.Zip(ExportFile, ExportZip, 6, "");
            //删除发布目录
            Util.DeleteFolder(ExportFile);
            //生成文件供下载使用
            lbResult.Text += "数据导出成功，<a href='../../export/" + new FileInfo(ExportZip).Name + "' target='_blank'>下载数据</a>";
        }

        /// <summary>
        /// Opens the new file database, lets CopyTable create every table, and then copies rows
        /// table by table. The finally block closes rec on success and on failure.
        /// </summary>
        private void ReCreDB(string filename, string fSNProd)
        {
            var conn = @"PROVIDER=Microsoft.Jet.OLEDB.4.0;DATA Source=" + filename + ";";
            var rec = new DbLib(conn, "OleDbDriver");
            rec.Open();
            try
            {
                // One list drives both schema creation and data copy, so a table added here gets
                // both.
                var tables =
                    "tbl_SiteUser,tbl_SiteAdmin,tbl_Site,tbl_SinglePage,tbl_ProductClass,tbl_Product,tbl_PageConfig,tbl_Order,tbl_OnlineIM_Item,tbl_OnlineIM";
                tables +=
                    ",tbl_Metier,tbl_Modules,tbl_Message,tbl_Menu,tbl_Links,tbl_DownClass,tbl_Down,tbl_Counter,tbl_Cert,tbl_ArticleClass,tbl_Article";
                tables +=
                    ",Count_Year,Count_Visitor,Count_Site,Count_Month,Count_Local,Count_Browser,tbl_Skin";
                tables +=
                    ",tbl_Site_en,tbl_Site_cn,tbl_SinglePage_en,tbl_SinglePage_cn,tbl_ProductClass_en,tbl_ProductClass_cn,tbl_Product_en,tbl_Product_cn";
                tables +=
                    ",tbl_OnlineIM_Item_en,tbl_OnlineIM_Item_cn,tbl_Menu_en,tbl_Menu_cn,tbl_DownClass_en,tbl_DownClass_cn,tbl_Down_en,tbl_Down_cn";
                tables +=
                    ",tbl_Cert_en,tbl_Cert_cn,tbl_ArticleClass_en,tbl_ArticleClass_cn,tbl_Article_en,tbl_Article_cn";
                // All tables are created before any rows are copied.
                CopyTable(tables, conn, rec);
                foreach (var table in tables.Split(','))
                {
                    // A one-row read is enough to learn the columns, and it still returns the
                    // columns when the table is empty.
                    var sql = "select top 1 * from " + table;
                    var exdt = dblib.GetData(sql);
                    string fiter = null;
                    //查找表中的SiteID字段
                    foreach (DataColumn dc in exdt.Columns)
                    {
                        // The first of SiteID or SiteID_1 in column order wins. Tables with
                        // neither column have all their rows copied.
                        if (dc.ColumnName == "SiteID")
                        {
                            fiter = "SiteID";
                            break;
                        }
                        if (dc.ColumnName == "SiteID_1")
                        {
                            fiter = "SiteID_1";
                            break;
                        }
                    }
                    //根据情况添加WHERE条件子句
                    if (fiter != null)
                    {
                        //含有SiteID
                        sql = "select * from " + table + " where " + fiter + " = " + SiteID;
                    }
                    else
                    {
                        sql = "select * from " + table;
                    }
                    //主模版数据只复制其中10个数据
                    if (table == "tbl_Skin")
                    {
                        // Matches the ten skin folders copied in DoExport. The current skin is
                        // excluded here and added below under the name default.
                        sql = "select top 10 * from " + table + " where SkinType=1 and SkinID <> '" +
                              Site.GetString("Skin") + "' order by SkinID desc ";
                    }
                    var dt = dblib.GetData(sql);
                    // Clears the target table before inserting the selected rows.
                    rec.ExecuteNonQuery("delete from " + table);
                    for (var i = 0; i < dt.Rows.Count; i++)
                    {
                        var ht = new Hashtable();
                        foreach (DataColumn dc in dt.Columns)
                        {
                            ht[dc.ColumnName] = dt.Rows[i][dc];
                            // String values pass through + "", which turns DBNull into an empty
                            // string, and have single quotes doubled. Other types are copied as
                            // they are.
                            if (dc.DataType == typeof (string))
                            {
                                ht[dc.ColumnName] = (dt.Rows[i][dc] + "").Replace("'", "''");
                            }
                            // The tbl_Site row is rewritten: Skin becomes default to match the
                            // skin\default folder, an fIDProd of 3199 becomes 3104, and SN takes
                            // the serial.
                            if (table == "tbl_Site" && dc.ColumnName == "Skin")
                            {
                                ht[dc.ColumnName] = "default";
                            }
                            if (table == "tbl_Site" && dc.ColumnName == "fIDProd" && (ht[dc.ColumnName] + "") == "3199")
                            {
                                ht[dc.ColumnName] = "3104";
                            }
                            if (table == "tbl_Site" && dc.ColumnName == "SN")
                            {
                                ht[dc.ColumnName] = fSNProd;
                            }
                        }
                        rec.Insert(table, ht);
                    }
                    if (table == "tbl_Skin")
                    {
                        //查找并添加当前正在使用的模版到数据列表
                        var dt2 = dblib.GetData("select * from tbl_Skin where SkinID = '" + Site.GetString("Skin") + "'");
                        // Rows[0] requires the current skin to exist in tbl_Skin.
                        var ht = new Hashtable();
                        foreach (DataColumn dc in dt2.Columns)
                        {
                            ht[dc.ColumnName] = dt2.Rows[0][dc];
                            if (dc.DataType == typeof (string))
                            {
                                ht[dc.ColumnName] = (dt2.Rows[0][dc] + "").Replace("'", "''");
                            }
                            // The current skin is renamed default, matching the folder it was
                            // copied to.
                            if (dc.ColumnName.ToLower() == "skinid" || dc.ColumnName.ToLower() == "skinname")
                            {
                                ht[dc.ColumnName] = "default";
                            }
                            //改为相关版本
                            if (dc.ColumnName.ToLower() == "mark")
                            {
                                // Uses a culture-aware string comparison with "C104": "C105" sorts
                                // after it and gets default_1, while "C104" or "B200" gets
                                // default_0.
                                var sv = (dt2.Rows[0]["SkinID"] + "").Trim();
                                if (sv.CompareTo("C104") > 0)
                                {
                                    ht[dc.ColumnName] = Cryptography.RC2Encrypt("default_1");
                                }
                                else
                                {
                                    ht[dc.ColumnName] = Cryptography.RC2Encrypt("default_0");
                                }
                            }
                        }
                        rec.Insert(table, ht);
                    }
                }
                // Every site row in the copy loses its DomainName and has DemoSite set to 0.
                rec.ExecuteNonQuery("update tbl_site set DomainName = '',DemoSite=0");
            }
            finally
            {
                rec.Close();
            }
        }

        /// <summary>
        /// For each table name, queries SQL Server system tables for one row per column in column
        /// order. Column 0 is the name, 1 the identity flag, 2 the primary-key flag, 3 the type
        /// name, 4 the precision and 5 the scale. From these it builds a CREATE TABLE statement and
        /// then recreates the indexes listed by sp_helpindex.
        /// </summary>
        private void CopyTable(string query, string connstring, DbLib rec)
        {
            foreach (var tableName in query.Split(','))
            {
                var sql =
                    "SELECT " +
                    " 字段名     = a.name," +
                    "标识       = case when COLUMNPROPERTY( a.id,a.name,'IsIdentity')=1 then 'Y'else 'N' end," +
                    "主键       = case when exists(SELECT 1 FROM sysobjects where xtype='PK' and parent_obj=a.id and name in (" +
                    " SELECT name FROM sysindexes WHERE indid in(" +
                    "SELECT indid FROM sysindexkeys WHERE id = a.id AND colid=a.colid))) then 'Y' else 'N' end," +
                    " 类型       = b.name," +
                    "长度       = COLUMNPROPERTY(a.id,a.name,'PRECISION')," +
                    "小数位数   = isnull(COLUMNPROPERTY(a.id,a.name,'Scale'),0)," +
                    "允许空     = case when a.isnullable=1 then 'Y'else 'N' end," +
                    "默认值     = isnull(e.text,'') " +
                    "FROM " +
                    "    syscolumns a " +
                    "left join " +
                    "    systypes b " +
                    "on " +
                    "    a.xusertype=b.xusertype " +
                    "inner join " +
                    "    sysobjects d " +
                    "on " +
                    "    a.id=d.id  and d.xtype='U' and  d.name<>'dtproperties' " +
                    "left join " +
                    "    syscomments e " +
                    "on " +
                    "    a.cdefault=e.id " +
                    "left join " +
                    "    sysproperties g " +
                    "on " +
                    "    a.id=g.id and a.colid=g.smallid  " +
                    "left join " +
                    "    sysproperties f " +
                    "on " +
                    "    d.id=f.id and f.smallid=0 " +
                    "where " +
                    "    d.name='" + tableName + "'  " +
                    "order by " +
                    "    a.id,a.colorder";
                var table = dblib.GetData(sql);
                var CreateSql = "create table " + tableName + "(";
                for (var i = 0; i < table.Rows.Count; i++)
                {
                    // Type mapping: identity becomes autoincrement, and any type name ending in
                    // "int" (such as smallint or bigint) becomes Integer. Decimal keeps its
                    // precision and scale. Char types become Text(n) up to 255 and Memo above
                    // that, so nvarchar(300) becomes Memo. Names ending in datetime become
                    // DateTime, money Currency, and text Memo. Anything else becomes Char(50).
                    CreateSql = CreateSql + "[" + table.Rows[i][0] + "] ";
                    if (table.Rows[i][1].ToString() == "Y")
                    {
                        CreateSql += " autoincrement ";
                    }
                    else if (table.Rows[i][1].ToString() != "Y" && table.Rows[i][3].ToString().EndsWith("int"))
                    {
                        CreateSql += "Integer ";
                    }
                    else if (table.Rows[i][3].ToString() == "decimal")
                    {
                        CreateSql = CreateSql + "Decimal(" + table.Rows[i][4] + "," + table.Rows[i][5] + ") ";
                    }
                    else if (table.Rows[i][3].ToString().EndsWith("char"))
                    {
                        if (Convert.ToInt32(table.Rows[i][4]) > 255)
                        {
                            CreateSql += "Memo";
                        }
                        else
                        {
                            CreateSql = CreateSql + "Text(" + table.Rows[i][4] + ") ";
                        }
                    }
                    else if (table.Rows[i][3].ToString().EndsWith("datetime"))
                    {
                        CreateSql += "DateTime ";
                    }
                    else if (table.Rows[i][3].ToString().EndsWith("money"))
                    {
                        CreateSql = CreateSql + "Currency(" + table.Rows[i][4] + "," + table.Rows[i][5] + ") ";
                    }
                    else if (table.Rows[i][3].ToString().EndsWith("text"))
                    {
                        CreateSql += "Memo ";
                    }
                    else
                    {
                        CreateSql += "Char(50) ";
                    }
                    // Added after the type, so an identity key reads "autoincrement primary key".
                    if (table.Rows[i][2].ToString() == "Y")
                    {
                        CreateSql += "primary key ";
                    }
                    CreateSql += " ,";
                }
                // Drops the trailing comma left by the loop, for example "...[Name] Text(50)  ,"
                // ends as "...[Name] Text(50)  )".
                CreateSql = CreateSql.Substring(0, CreateSql.Length - 1);
                //添加主键约束及将在后面创建索引
                CreateSql += ")";

                try
                {
                    rec.ExecuteNonQuery(CreateSql);
                }
                catch (Exception ex)
                {
                    // The connection is closed and only the message is rethrown. ReCreDB's finally
                    // then calls Close as well.
                    rec.Close();
                    throw new Exception(ex.Message);
                }
                // sp_helpindex returns index_name in column 0 and index_keys in column 2. Each
                // index is recreated as a plain index over those keys.
                var createindexsql = "create  index  ";
                var sqlindex = "sp_helpindex  '" + tableName + "'";
                var tableindex = dblib.GetData(sqlindex);
                if (tableindex.Rows.Count > 0)
                {
                    for (var i = 0; i < tableindex.Rows.Count; i++)
                    {
                        createindexsql = createindexsql + tableindex.Rows[i][0] + "  on   " + tableName + "(" +
                                         tableindex.Rows[i][2] + ")";
                        try
                        {
                            rec.ExecuteNonQuery(createindexsql);
                            // The builder is reset after each success so the next index starts
                            // with a fresh statement.
                            createindexsql = "create  index  ";
                        }
                        catch (Exception ex)
                        {
                            rec.Close();
                            throw new Exception(ex.Message);
                        }
                    }
                }
            }
        }
    }
}
