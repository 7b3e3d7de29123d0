/*
 * Restores a demo site in two steps and logs the outcome. DoRestore calls DoUpdateData, which
 * deletes site 1000 and runs a SQL script read from ReStoreDemoData\AutowebDemo.config. It then
 * calls DoCopyFolder, which copies comdata\999 onto comdata\1000. A success note is written only
 * when both steps return true, and each failing step writes its own note. SaveNote appends every
 * note, with a timestamp, to a daily text file under logs\RestoreLogs.
 */
using System;
using System.IO;
using Velleto.Db;

namespace SiteBuilder.Web
{
    public class AutoRestore
    {
        public static void DoRestore()
        {
            // The data result is kept in a variable so the folder copy still runs when the update
            // fails; the success note needs both to succeed.
            bool updated = DoUpdateData();
            if (DoCopyFolder() && updated)
            {
                SaveNote(" \t自动执行恢复数据成功");
            }
        }

        public static bool DoUpdateData()
        {

            DbLib dl = Common.GetDbLib();
            // This runs before the try, so an exception from the delete reaches the caller with no
            // log note.
            SiteBuilder.Core.SiteManager.DeleteSite(1000);
            string sql = "";
            try
            {

                // The whole script file is read into one string and sent below as a single
                // non-query batch.
                sql = Velleto.Common.Util.ReadFile(AppDomain.CurrentDomain.BaseDirectory + "ReStoreDemoData\\AutowebDemo.config");

                dl.ExecuteNonQuery(sql);

                dl.Close();
                return true;
            }
            catch (Exception ex)
            {
                SaveNote("执行恢复数据时发生错误..." + ex.ToString());
                return false;
            }
            finally
            {
                if (dl != null)
                {
                    dl.Close();
                }
            }
        }

        public static bool DoCopyFolder()
        {
            string currentPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!currentPath.EndsWith("\\"))
            {
                currentPath += "\\";
            }
            currentPath += "comdata\\";
            // 999 is the copy source and 1000 the target, the same site number that DoUpdateData
            // deletes.
            string DemoFolder = currentPath + "999";
            string siteFolder = currentPath + "1000";

            try
            {
                Velleto.Common.Util.CopyFolder(DemoFolder, siteFolder, true);
                return true;
            }
            catch (Exception ex)
            {
                SaveNote("复制文件出错:" + ex.Message);
                return false;
            }

        }


        /// <summary>
        /// 保存日志
        /// </summary>
        public static void SaveNote(string content)
        {
            // Any logging failure is swallowed, so writing a note can never throw into the restore
            // steps.
            try
            {

                string mp = AppDomain.CurrentDomain.BaseDirectory + "logs\\RestoreLogs";
                Velleto.Common.Util.CreateDirs(mp);

                // The file name is the current date in yyyy-MM-dd form, so each day gets its own
                // log file.
                string sFileName = DateTime.Now.ToString("yyyy-MM-dd");
                string MapPath = mp + "\\" + sFileName + ".txt";

                if (!System.IO.File.Exists(MapPath))
                {
                    System.IO.File.Create(MapPath).Close();
                }
                // The file is opened for append in gb2312 encoding. The timestamp is written with
                // no separator, so callers start their text with their own spacing, as the tab in
                // DoRestore's note does.
                StreamWriter sr = new StreamWriter(MapPath, true, System.Text.Encoding.GetEncoding("gb2312"));
                sr.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + content);
                sr.Flush();
                sr.Close();
            }
            catch
            {

            }
        }
    }
}
