// Stand-in for the Welririx business-object base (Welririx.Core.Business): components that load
// from and save to the in-memory store, and the page list an applet declares.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Welririx.Core.Business
{
	public interface IComponent
	{
		object PrimaryKey { get; set; }
		Result LoadByKey();
		void Clear();
		void CopyFrom(IComponent source, bool deep = false);
	}

	public abstract class Component : IComponent
	{
		public virtual object PrimaryKey { get; set; }

		public virtual Result LoadByKey()
		{
			return Result.Success;
		}

		public virtual void Clear()
		{
			CopyFrom((IComponent)Activator.CreateInstance(GetType()));
		}

		public void CopyFrom(IComponent source, bool deep = false)
		{
			foreach (PropertyInfo p in GetType().GetProperties())
			{
				if (p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType.IsInstanceOfType(source))
					p.SetValue(this, p.GetValue(source));
			}
		}

		protected static Result NotFound(string what, object key)
		{
			return Result.Failed("No " + what + " found with key " + key);
		}
	}

	/// <summary>A page of the applet and the component it shows; this host opens the pages the applet asks for.</summary>
	public class BusObjPageItem
	{
		public BusObjPageItem(string page, string componentType, string componentId)
		{
		}
	}

	public class BusObjPageCollection : List<BusObjPageItem>
	{
	}
}
