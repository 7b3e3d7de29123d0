/*
 * Runs a demonstration against a new SQLite database reached through ODBC. It deletes any old
 * database file, creates the Note table, then saves, reloads, clones, changes, updates, lists,
 * queries and deletes Note objects through DbmapFactory, printing each result. Note registers its
 * three values under string keys in its constructor, and its properties read and write those
 * entries; the table's columns carry the same names as those keys.
 */
using System;
using System.Collections;
using System.Data.Odbc;
using System.IO;
using Velleto.Util.Dbmap;

namespace DbmapExample
{
    /// <summary>A mapped class whose values live in its Dbmap dictionary.</summary>
    public class Note : DbmapAbstract
    {
        public Note()
        {
            Add("Id", new DbmapValue(typeof(int)));
            Add("Title", new DbmapValue(typeof(string)));
            Add("Hits", new DbmapValue(typeof(int)));
        }

        public virtual int Id { get { return (int)this["Id"]; } set { this["Id"] = value; } }
        public virtual string Title { get { return (string)this["Title"]; } set { this["Title"] = value; } }
        public virtual int Hits { get { return (int)this["Hits"]; } set { this["Hits"] = value; } }
    }

    public static class Program
    {
        public static void Main()
        {
            // a fresh database
            File.Delete("dbmap-example.db");
            // The same file was just deleted, so the create table statement never meets an
            // existing Note table. The connection closes at the end of the using block, before any
            // DbmapFactory call.
            using (OdbcConnection conn = new OdbcConnection("Driver=SQLite3;Database=dbmap-example.db"))
            {
                conn.Open();
                new OdbcCommand("create table Note (Id integer primary key, Title varchar(100), Hits integer)", conn).ExecuteNonQuery();
            }

            Note note = new Note();
            note.Title = "first note";
            note.Hits = 1;
            // Id is left unset here, and the next line prints note.Id as it stands after Save.
            DbmapFactory.Save(note);
            Console.WriteLine("saved: Id=" + note.Id);

            Note loaded = (Note)DbmapFactory.GetDbmap(typeof(Note), note.Id);
            Console.WriteLine("loaded: " + loaded.Title + ", Hits=" + loaded.Hits);

            Note changed = (Note)DbmapFactory.CloneDbmap(loaded);
            changed.Hits = 2;
            IDictionary change = DbmapFactory.GetChangeArea(loaded, changed);
            foreach (DictionaryEntry entry in change)
                Console.WriteLine("changed: " + entry.Key + "=" + entry.Value);
            DbmapFactory.Update(changed);

            DbmapFactory.Save(new Note { Title = "second note", Hits = 5 });
            foreach (Note n in DbmapFactory.HqlLists("from Note n order by n.Id"))
                Console.WriteLine("listed: " + n.Id + " " + n.Title + ", Hits=" + n.Hits);
            // The first note's Hits was changed to 2 and the second's is 5, so only the second
            // note's title meets n.Hits > 2.
            foreach (object title in DbmapFactory.HqlFindLists("select n.Title from Note n where n.Hits > 2"))
                Console.WriteLine("found: " + title);

            DbmapFactory.Delete(changed);
            Console.WriteLine("deleted: Id=" + changed.Id + ", left " + DbmapFactory.HqlLists("from Note").Count);
        }
    }
}
