/*
 * Lazily creates one process-wide NHibernate session factory from the assembly named by the
 * NHAssembly app setting, and opens a new session on each getSession call. The lock makes
 * concurrent first calls build the factory only once. A missing setting throws at that first call.
 */
using System;

using NHibernate;
using NHibernate.Cfg;
using NHibernate.Mapping;

namespace Velleto.Util
{
	/// <summary>
	/// 连接工厂类
	/// </summary>
	public class NHSessionFactory
	{
		private static NHSessionFactory instance=null;

		private ISessionFactory factory = null;	
		private NHSessionFactory()
		{				
			Configuration config=new Configuration();		
			string asmstr = System.Configuration.ConfigurationSettings.AppSettings["NHAssembly"];
			if (asmstr == null)
				throw new Exception("NHAssembly is null");
			config.AddAssembly(asmstr);
			factory=config.BuildSessionFactory();
		}

		private static readonly object instanceLock = new object();
		public static NHSessionFactory  getInstance()
		{
			lock (instanceLock)
			{
				if(instance==null)
					instance=new NHSessionFactory();
				return instance;
			}
		}
		public ISession getSession()
		{
			return factory.OpenSession();
		}
	}
}
