/*
 * Wraps one value with its declared type and supplies a default while the value is null. For value
 * types the getter returns false, DateTime.Now, a typed zero or an Activator default instance;
 * reference types stay null. The constructor stores that default at once, so a value-type entry
 * starts non-null.
 */
using System;

namespace Velleto.Util.Dbmap
{
	/// <summary>
	/// 值
	/// </summary>
	public class DbmapValue
	{
		public DbmapValue(Type typein):this(typein,null)
		{
		}

		private Type _type = null;
		private  object objvalue = null;
		
		public DbmapValue(Type typein,object obj)
		{
			_type = typein;
			objvalue = obj;

			if (objvalue == null)
				objvalue = Value;


		}

		public override string ToString()
		{
			if (objvalue != null)
				return objvalue.ToString();
			else
				return null;
		}

		public object Type
		{
			get
			{
				return _type;
			}
		}

		public object Value
		{
			get
			{
				if (objvalue != null)
					return objvalue;
				else if ( _type.IsValueType)
				{
					if(_type.Equals(typeof(bool)))
						return false;
					else if (_type.Equals(typeof(DateTime)))
						return DateTime.Now;
					else if (_type.Equals(typeof(long)))
						return 0L;
					else if (_type.Equals(typeof(int)))
						return 0;
					else if (_type.Equals(typeof(short)))
						return (short)0;
					else 
						return Activator.CreateInstance(_type);
				}
				else
					return objvalue;
			}
			set
			{
				// Setting null makes the getter fall back to a default again, and for DateTime it
				// takes the current time at that read.
				objvalue = value;
			}
		}
	}
}
