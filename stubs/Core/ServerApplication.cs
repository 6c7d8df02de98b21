// Stand-in for the Welririx server application (Welririx.Core): component factory, strings,
// configuration, clock and the in-memory data store that replaces the CDR database.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.CDR;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		public static StringTable Strings { get; } = new StringTable();
		public static ConfigContext ConfigContext { get; } = new ConfigContext();

		public static object NewComponent(string typeName, object owner, IAccessUser user)
		{
			Type type = typeof(ServerApplication).Assembly.GetType(typeName);
			return type == null ? null : Activator.CreateInstance(type);
		}

		public static T NewComponent<T>(IAccessUser user)
		{
			Type type = typeof(ServerApplication).Assembly.GetTypes()
				.Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
				.OrderBy(t => t.Name == typeof(T).Name.Substring(1) ? 0 : 1).First();
			return (T)Activator.CreateInstance(type);
		}

		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}

		public static void LogEntry(string source, Result result)
		{
		}
	}

	public class ConfigContext
	{
		public object GetConfig(string name)
		{
			return name == "CDR" ? new CDRConfig() : null;
		}
	}

	/// <summary>Strings that the applets load by key: the .resources embedded in the project's assemblies.</summary>
	public class StringTable
	{
		public string LoadLocalString(string key, object source)
		{
			string text = null;
			LoadLocalString(ref text, source, key);
			return text;
		}

		public Result LoadLocalString(ref string text, object source, string key)
		{
			return LoadStringFromResourceFile(ref text, key, null, new string[] {});
		}

		public Result LoadStringFromResourceFile(ref string text, string key, string nameSpace, string[] args)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()
				.Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == "Welririx")))
			{
				foreach (string name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".resources")))
				{
					string found = new ResourceManager(name.Substring(0, name.Length - 10), assembly).GetString(key);
					if (found != null)
					{
						text = string.Format(found, args);
						return Result.Success;
					}
				}
			}
			text = key;
			return Result.Failed("No string " + key);
		}
	}

	public class Context
	{
		public string InstanceId { get; set; }
		public string SourceID { get; set; }
		public Hashtable Session { get; } = new Hashtable();
		public IAccessUser CurrentUser { get; set; }
		public IDictionary ControlValues { get; set; } = new Hashtable();
	}

	public static class Converter
	{
		public static string CastToString(object value)
		{
			return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static int CastToInt(object value)
		{
			return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}
	}

	public static class NullDefault
	{
		public const string StringDefault = "";
		public const decimal DecimalDefault = 0.0M;
	}

	/// <summary>Components by id, in the order they were added; enumerates DictionaryEntry.</summary>
	public class ComponentList : IEnumerable
	{
		private readonly System.Collections.Specialized.OrderedDictionary m_Items = new System.Collections.Specialized.OrderedDictionary();

		public ComponentList(IAccessUser user)
		{
		}

		public int Count { get { return m_Items.Count; } }

		public int Add(object component, string id)
		{
			m_Items[id] = component;
			return 1;
		}

		public object GetByID(string id)
		{
			return m_Items[id];
		}

		public T GetById<T>(string id)
		{
			return (T)m_Items[id];
		}

		public void Remove(object component, string id)
		{
			m_Items.Remove(id);
		}

		public void Clear()
		{
			m_Items.Clear();
		}

		public List<object> ToList()
		{
			return m_Items.Values.Cast<object>().ToList();
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
	}

	/// <summary>The in-memory DataSet that replaces the CDR database; values are kept as invariant strings.</summary>
	public static class Store
	{
		public static DataSet Data { get; set; } = new DataSet("Data");

		public static DataTable Table(string name)
		{
			if (!Data.Tables.Contains(name))
				Data.Tables.Add(name);
			return Data.Tables[name];
		}

		public static IEnumerable<DataRow> Rows(string table, Func<DataRow, bool> where)
		{
			return Table(table).Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && where(r)).ToList();
		}

		public static DataRow Row(string table, string keyColumn, object key)
		{
			string value = Converter.CastToString(key);
			return Rows(table, r => Str(r, keyColumn) == value).FirstOrDefault();
		}

		public static DataRow Insert(string table, string keyColumn)
		{
			DataTable t = Table(table);
			int next = Math.Max(1000, Rows(table, r => true).Select(r => Int(r, keyColumn)).DefaultIfEmpty(0).Max()) + 1;
			DataRow row = t.NewRow();
			t.Rows.Add(row);
			Set(row, keyColumn, next);
			return row;
		}

		public static string Str(DataRow row, string column)
		{
			return row != null && row.Table.Columns.Contains(column) ? Converter.CastToString(row[column] == DBNull.Value ? null : row[column]) : "";
		}

		public static int Int(DataRow row, string column)
		{
			string s = Str(row, column);
			return s.Length == 0 ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
		}

		public static decimal Dec(DataRow row, string column)
		{
			string s = Str(row, column);
			return s.Length == 0 ? 0.0M : decimal.Parse(s, CultureInfo.InvariantCulture);
		}

		public static bool Bool(DataRow row, string column)
		{
			string s = Str(row, column).ToLowerInvariant();
			return s == "true" || s == "1" || s == "y" || s == "yes";
		}

		public static DateTime Date(DataRow row, string column)
		{
			string s = Str(row, column);
			return s.Length == 0 ? new DateTime(1, 1, 1) : DateTime.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>Sets the target's properties of simple type from the row's columns of the same name.</summary>
		public static void Fill(object target, DataRow row)
		{
			foreach (PropertyInfo p in target.GetType().GetProperties())
			{
				Type t = p.PropertyType;
				if (row != null && p.CanWrite && row.Table.Columns.Contains(p.Name) && (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)))
					p.SetValue(target, ConvertTo(Str(row, p.Name), t));
			}
		}

		/// <summary>Writes the named properties of the source into the row's columns of the same name.</summary>
		public static void Write(DataRow row, object source, params string[] properties)
		{
			foreach (string name in properties)
				Set(row, name, source.GetType().GetProperty(name).GetValue(source));
		}

		public static object ConvertTo(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			string text = Converter.CastToString(value);
			if (type == typeof(string))
				return text;
			if (text.Length == 0)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		public static void Set(DataRow row, string column, object value)
		{
			if (!row.Table.Columns.Contains(column))
				row.Table.Columns.Add(column);
			row[column] = value is DateTime ? (((DateTime)value).Year <= 1 ? "" : ((DateTime)value).ToString("s")) : value is bool ? value.ToString().ToLowerInvariant() : Converter.CastToString(value);
		}
	}
}
