/*
 * Holds named values as DbmapValue entries: an ordered key list sits beside a hashtable. The
 * indexer reads and writes through those entries. Subclasses must register each key with Add
 * before the indexer can set it, since setting an unknown key or a null entry throws.
 */
using System;
using System.Collections;

namespace Velleto.Util.Dbmap
{
	/// <summary>
	/// 操作基类
	/// </summary>
	public abstract class DbmapAbstract:IDbmap
	{
		protected IList keys = new ArrayList();
		protected IDictionary dictionary = new Hashtable();
		protected DbmapAbstract()
		{

		}
		public object this[string key]
		{
			get
			{
				if (!keys.Contains(key))
					return null;

				DbmapValue dbv = (DbmapValue)dictionary[key];
				if (dbv == null)
					return null;
				return dbv.Value;
			}
			set
			{
				if (!keys.Contains(key))
					throw new Exception("no contain this key:" + key);

				DbmapValue dbv = (DbmapValue)dictionary[key];
				if (dbv == null)
					throw new Exception("value is null");

				dbv.Value = value;
			}
		}

		public IList Keys
		{
			get{return keys;}
		}
		public IDictionary Dictionary
		{
			get{return dictionary;}
		}

		protected void Add(string key, DbmapValue value)
		{
			if (!keys.Contains(key))
				keys.Add(key);
			
			// Hashtable.Add throws on a duplicate key, so a second Add with the same key fails
			// here even though the keys list skips it.
			dictionary.Add(key, value);
		}


	}
}
