/*
 * Tests DbLib and DataReaderEx against a new SQLite file opened through the ODBC driver, holding
 * one table t. Open runs before each test and Close after it, so no test sees another's rows. The
 * tests cover SQL built from Hashtables, quote doubling, the injection check, paged reads and
 * defaults for null.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using NUnit.Framework;
using Velleto.Db;

namespace SiteBuilder.Tests
{
    [TestFixture]
    public class DbTest
    {
        private string file;
        private DbLib db;

        [SetUp]
        public void Open()
        {
            file = Path.Combine(Path.GetTempPath(), "dblib" + Guid.NewGuid().ToString("N") + ".db");
            db = new DbLib("Driver=SQLite3;Database=" + file, "OdbcDriver");
            db.Open();
            db.ExecuteNonQuery("create table t (ID integer primary key, Name varchar(50), Num integer, Made datetime)");
        }

        [TearDown]
        public void Close()
        {
            db.Close();
            File.Delete(file);
        }

        [Test]
        public void InsertAndUpdateBuildTheirSql()
        {
            Hashtable ht = new Hashtable();
            ht["Name"] = "O'Neil 中文";
            ht["Num"] = 3;
            ht["Made"] = null;
            // With the exp: prefix the value goes in as SQL, so ID is stored as 1+1 = 2.
            ht["ID"] = "exp:1+1";
            db.Insert("t", ht);
            DataReaderEx row = new DataReaderEx(db.GetData("select * from t"));
            Assert.AreEqual("O'Neil 中文", row.GetString("Name"));
            Assert.AreEqual(3, row.GetInt("Num"));
            Assert.AreEqual(2, row.GetInt("ID"), "an exp: value is written as an expression");
            // The null date reads back as 1970-01-01, DataReaderEx's value for a missing date.
            Assert.AreEqual(new DateTime(1970, 1, 1), row.GetDateTime("Made"));

            ht = new Hashtable();
            ht["Num"] = "exp:Num+1";
            // An already doubled quote is stored as one, so escaped text is not escaped twice; Num
            // goes from 3 to 4 by the expression.
            ht["Name"] = "it''s";
            Assert.AreEqual(1, db.Update("t", ht, "ID = " + row.GetInt("ID")));
            row = new DataReaderEx(db.GetData("select * from t"));
            Assert.AreEqual(4, row.GetInt("Num"));
            Assert.AreEqual("it's", row.GetString("Name"));
        }

        [Test]
        public void ReplaceSingleQuotesDoublesOnlyOddRuns()
        {
            Assert.AreEqual("a''b", db.ReplaceSingleQuotes("a'b"));
            Assert.AreEqual("a''b", db.ReplaceSingleQuotes("a''b"));
            // Only runs of odd length gain a quote: the lone quotes at both ends become two and
            // the run of three becomes four, while a run of two is left alone.
            Assert.AreEqual("''a''''b''", db.ReplaceSingleQuotes("'a'''b'"));
        }

        [Test]
        public void InjectedSqlIsRefused()
        {
            Assert.Throws<Exception>(() => DbLib.CheckInject("select * from t where ID = 1 union delete from t"));
            Assert.Throws<Exception>(() => DbLib.CheckInject("select * from t where Name = 'a'; -- x"));
            Assert.Throws<Exception>(() => db.GetData("select * from t where ID=1 or 1=1 ;drop table t"));
            // A keyword inside a quoted literal, as in 'updated', is not refused.
            DbLib.CheckInject("select * from t where Name = 'updated'");
        }

        [Test]
        public void GetDataSkipsAndLimitsRows()
        {
            for (int i = 1; i <= 5; i++)
                db.ExecuteNonQuery("insert into t (Name, Num) values ('n" + i + "', " + i + ")");
            // Skips 1 row and takes 2, so of Num 1 to 5 it returns 2 and 3; a count of -1 takes
            // the rest, here 5 − 4 = 1 row.
            DataTable page = db.GetData("select * from t order by Num", 1, 2);
            Assert.AreEqual(2, page.Rows.Count);
            Assert.AreEqual(2, Convert.ToInt32(page.Rows[0]["Num"]));
            Assert.AreEqual(3, Convert.ToInt32(page.Rows[1]["Num"]));
            Assert.AreEqual(1, db.GetData("select * from t order by Num", 4, -1).Rows.Count);
            Assert.AreEqual(5, db.GetData("select * from t").Rows.Count);
        }

        [Test]
        public void DataReaderExGivesDefaultsForNull()
        {
            db.ExecuteNonQuery("insert into t (Name) values (null)");
            // The reader starts on the first row, so values are read before any MoveNext.
            DataReaderEx row = new DataReaderEx(db.GetData("select * from t"));
            Assert.AreEqual("", row.GetString("Name"));
            Assert.AreEqual(0, row.GetInt("Num"));
            Assert.AreEqual(0L, row.GetLong("Num"));
            Assert.AreEqual(new DateTime(1970, 1, 1), row.GetDateTime("Made"));
            Assert.IsFalse(row.MoveNext());
            // Moving past the only row throws.
            Assert.Throws<Exception>(() => row.MoveTo(3));
        }
    }
}
