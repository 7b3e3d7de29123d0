/*
 * Static helpers for NHibernate persistence through sessions from the NHSessionFactory singleton,
 * plus in-memory copying and comparison of IDbmap objects. Each persistence method opens its own
 * session and closes it in finally before returning. Delete, Update and Save each run inside one
 * transaction that is committed only if the call succeeds. CloneDbmap and GetChangeArea touch only
 * the maps' key lists and indexers.
 */
using System;
using System.Collections;
using System.Data;

using NHibernate;
using NHibernate.Cfg;
using NHibernate.Mapping;

namespace Velleto.Util.Dbmap
{
	public class DbmapFactory
	{
		public DbmapFactory()
		{
		}


		/// <summary>
		/// The concrete type needs a public parameterless constructor that registers the same keys,
		/// because the indexer setter throws on any key the new instance lacks.
		/// </summary>
		public static IDbmap CloneDbmap(IDbmap dbmapold)
		{
			Type type = dbmapold.GetType();

			IDbmap result=(IDbmap)Activator.CreateInstance(type);

			IEnumerator i = dbmapold.Keys.GetEnumerator();
			string key;
			while (i.MoveNext())
			{
				key = i.Current.ToString();
				result[key]=dbmapold[key];
			}
			return result;

		}


		/// <summary>
		/// Walks only the old map's keys, so a key found only in the new map is never reported.
		/// Example: old null and new 5 records 5; old 3 and new 3 is skipped; old 3 and new null
		/// records the key with a null value.
		/// </summary>
		public static IDictionary GetChangeArea(IDbmap dbmapold,IDbmap dbmapnew)
		{
			Hashtable result = new Hashtable();
			IEnumerator i=dbmapold.Keys.GetEnumerator();
			while(i.MoveNext())
			{
				string key=i.Current.ToString();
				if (dbmapold[key]==null)
				{
					if (dbmapnew[key]!=null)
					result[key]=dbmapnew[key];
				}
				else if (!(dbmapold[key].Equals(dbmapnew[key])
					||dbmapold[key]==dbmapnew[key]))
				{

					result[key]=dbmapnew[key];
				}
			}
			return result;
		}



		public static object GetDbmap(Type type,object id)
		{
			ISession session=(NHSessionFactory.getInstance().getSession());
			try
			{
				// If Load throws ObjectNotFoundException, the caller gets null instead of the
				// exception.
				return session.Load(type,id);
			}
			catch(ObjectNotFoundException)
			{
				return null;
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				session.Close();
			}
		}


		public static void Delete(object obj)
		{
			ISession session=(NHSessionFactory.getInstance().getSession());
			ITransaction tx=session.BeginTransaction();
			try
			{
				session.Delete(obj);
				tx.Commit();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				session.Close();
			}
		}

		public static void UpdateHql(string hql)
		{

		}

		public static IList HqlFindLists(string hql)
		{
			ISession session=(NHSessionFactory.getInstance().getSession());
			try
			{
				return session.CreateQuery(hql).List();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				session.Close();
			}
		}

		public static IList HqlLists(string hql)
		{
			ISession session=(NHSessionFactory.getInstance().getSession());
			try
			{
				IQuery q = session.CreateQuery(hql);
				return q.List();
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				session.Close();
			}
		}

		public static void Update(object obj)
		{
			ISession session=(NHSessionFactory.getInstance().getSession());
			ITransaction tx=session.BeginTransaction();
			try
			{
				session.Update(obj);
				// Any exception from Update or Commit propagates after finally closes the session.
				tx.Commit();
			}
			finally
			{
				session.Close();

			}
		}

		public static void Save(object obj)
		{

			ISession session=(NHSessionFactory.getInstance().getSession());
			ITransaction tx=session.BeginTransaction();
			try
			{
				session.Save(obj);
				tx.Commit();
			}
			finally
			{
				session.Close();
			}
		}

	}
}
