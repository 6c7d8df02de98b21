// Stand-in for the Welririx data layer (Welririx.Core.Data, .Paging): query operatives that the
// applets hand to collection loads, and the paged DataSet the list queries answer with.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator { Equal, Equals, EqualsCaseSensitive, LessThanOrEquals, IsNullValue }
	public enum Concatinator { NONE, OR }
	public enum OrderByDirection { ASC }

	public class IDOperativeByCommonID
	{
		public IDOperativeByCommonID(string module, string field)
		{
			Field = field;
		}

		public IDOperativeByCommonID(string module, string field, ComparisonOperator op, object value) : this(module, field)
		{
			Value = value;
		}

		public IDOperativeByCommonID(string module, string field, OrderByDirection direction) : this(module, field)
		{
		}

		public string Field { get; private set; }
		public object Value { get; private set; }
	}

	public class IDOpNestCollection
	{
		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator inner, Concatinator outer)
		{
		}
	}

	public class DBOperativeCollection : List<object>
	{
		/// <summary>The value compared with the field, or null when no operative names it.</summary>
		public object ValueOf(string field)
		{
			return this.OfType<IDOperativeByCommonID>().Where(o => o.Field == field).Select(o => o.Value).FirstOrDefault();
		}
	}

	public class DataProvider
	{
		public int GetInt(object value)
		{
			return Convert.ToInt32(value);
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	public class DataTablePager : DataTable
	{
		public bool AutoPage { get; set; }
	}

	public class DataSetPager
	{
		public DataSetPager(DataTablePager table)
		{
			Tables = new List<DataTablePager> { table };
		}

		public List<DataTablePager> Tables { get; private set; }
	}
}
