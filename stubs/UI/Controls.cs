// Stand-in for the Welririx web controls (Welririx.UI.Web.Controls): plain System.Web controls with a
// Bind path and a value, created by the stand-in host from the views' markup; no HTML is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A control whose value the host reads, sets and binds to a component path.</summary>
	public interface IBoundControl
	{
		/// <summary>
		/// Controls whose Value maps to their text, checked state, selected item or grid state.
		/// GridState keeps the rows, selection, updated rows and deleted keys that grid handlers
		/// work on, and a row's key is the value of its first cell.
		/// </summary>
		string Bind { get; }
		object Value { get; set; }
	}

	public class Page : System.Web.UI.Page
	{
		internal Action<PageCommand> OnCommand;

		public string HeaderTitle { get; set; }

		public Result AddCommand(PageCommand command)
		{
			OnCommand(command);
			return Result.Success;
		}
	}

	public class EditBox : TextBox, IBoundControl
	{
		public enum TextFormats { None, Text, TextFormat, NumericFormat }

		public string Bind { get; set; }
		public string Event { get; set; }
		/// <summary>"Decimal" makes the value a decimal (none while the text is not one); otherwise it is the text.</summary>
		public string ValueType { get; set; }
		/// <summary>The page does not validate while the box is empty.</summary>
		public bool Required { get; set; }

		public object Value
		{
			get
			{
				decimal value;
				if (ValueType != "Decimal")
					return Text;
				return Text.Length == 0 ? 0.0M : decimal.TryParse(Text, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? (object)value : null;
			}
			set { Text = Converter.CastToString(value); }
		}
	}

	public class HTMLComments : EditBox
	{
	}

	public class Label : System.Web.UI.WebControls.Label, IBoundControl
	{
		public string Bind { get; set; }
		public EditBox.TextFormats FormatType { get; set; }
		public short DecimalPlaces { get; set; }
		public bool AllowInternalLineBreak { get; set; }

		public object Value
		{
			get { return Text; }
			set { Text = Converter.CastToString(value); }
		}
	}

	public class TextButton : LinkButton
	{
		public string Event { get; set; }
	}

	public class CheckBox : System.Web.UI.WebControls.CheckBox, IBoundControl
	{
		public string Bind { get; set; }
		public string Event { get; set; }

		public object Value
		{
			get { return Checked; }
			set { Checked = Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
		}
	}

	public class Button : System.Web.UI.WebControls.Button
	{
		public enum PredefinedButtons { None, Previous, Next, Save, Close, Cancel, Ok }

		public PredefinedButtons Predefined { get; set; }
		public string Event { get; set; }
	}

	public class ButtonCollection : List<Button>
	{
		public int FindButton(Button.PredefinedButtons button)
		{
			return FindIndex(b => b.Predefined == button);
		}
	}

	public class NavigationBar : WebControl
	{
		public ButtonCollection Items { get; } = new ButtonCollection();
	}

	public class GroupBox : Panel
	{
	}

	public class UserControlContainer : Panel
	{
		public string Src { get; set; }
	}

	public class DropDownItem
	{
		public string Value { get; set; }
		public string Text { get; set; }
	}

	public class DropDownBox : WebControl, IBoundControl
	{
		public List<DropDownItem> Items { get; } = new List<DropDownItem>();
		public string Bind { get; set; }
		public string Event { get; set; }
		public string SelectedValue { get; set; }

		/// <summary>The selected item's value; the first item is selected until another is.</summary>
		public object Value
		{
			get { return SelectedValue ?? Items.Select(i => i.Value).FirstOrDefault(); }
			set { SelectedValue = Converter.CastToString(value); }
		}
	}

	public enum DataType { String, Int }

	public class GridColumn
	{
		public GridColumn()
		{
		}

		public GridColumn(string id, string header, string bind)
		{
			ID = id;
			Header = header;
			Bind = bind;
		}

		public string ID { get; set; }
		public string Header { get; set; }
		public string Bind { get; set; } = "";
		public DataType DataType { get; set; }
		public EditBox.TextFormats Format { get; set; }
		public bool HideAlways { get; set; }
		public string Zoom { get; set; }
		public string ZoomColumn { get; set; }
		public string InternalColumnID { get { return Bind; } }
	}

	public class Grid : WebControl, IBoundControl
	{
		public string Bind { get; set; }
		public string Event { get; set; }
		/// <summary>The handler that deletes the selected rows (their keys go to DeletedKeys).</summary>
		public string DeleteEvent { get; set; }
		public GridState State { get; set; } = new GridState();
		public bool SingleSelect { get { return State.SingleSelect; } set { State.SingleSelect = value; } }
		public List<GridColumn> Columns { get { return State.Columns; } }

		public object Value
		{
			get { return State; }
			set { State = (GridState)value; }
		}

		public void AddData(DataTable table)
		{
			State.AddData(table);
		}

		public void AddData(DataTable table, bool clear)
		{
			State.AddData(table, clear);
		}
	}

	public class GridState
	{
		public List<GridColumn> Columns { get; } = new List<GridColumn>();
		/// <summary>The grid holds one selected row at a time.</summary>
		public bool SingleSelect { get; set; }
		public List<GridRow> Rows { get; } = new List<GridRow>();
		public List<GridRow> UpdatedRows { get; } = new List<GridRow>();
		public ArrayList DeletedKeys { get; } = new ArrayList();
		public List<GridRow> SelectedRows { get { return Rows.Where(r => r.Selected).ToList(); } }
		public object SelectedKey { get { return SelectedRows.Select(r => r.Key).FirstOrDefault(); } }

		public void AddData(DataTable table)
		{
			AddData(table, true);
		}

		/// <summary>Fills the rows from the table: each column takes the table column named as its Bind, else as its id.</summary>
		public void AddData(DataTable table, bool clear)
		{
			if (Columns.Count == 0)
			{
				foreach (DataColumn c in table.Columns)
					Columns.Add(new GridColumn(c.ColumnName, c.ColumnName, c.ColumnName));
			}
			Rows.Clear();
			foreach (DataRow row in table.Rows)
			{
				AddRow(c =>
				{
					string name = table.Columns.Contains(c.Bind) ? c.Bind : c.ID;
					return name != null && table.Columns.Contains(name) && row[name] != DBNull.Value ? row[name] : null;
				});
			}
		}

		public void AddRow(Func<GridColumn, object> valueOf)
		{
			GridRow row = new GridRow();
			foreach (GridColumn c in Columns)
				row.Cells.Add(new GridCell { Column = c, Value = valueOf(c) });
			Rows.Add(row);
		}

		public Result SelectRowByKey(object key, bool select)
		{
			foreach (GridRow row in Rows)
			{
				if (Converter.CastToString(row.Key) == Converter.CastToString(key))
					row.Selected = select;
				else if (select && SingleSelect)
					row.Selected = false;
			}
			return Result.Success;
		}

		public class GridRow
		{
			public bool Selected { get; set; }
			public GridCellCollection Cells { get; } = new GridCellCollection();
			public object Key { get { return Cells.Count > 0 ? Cells[0].Value : null; } }
		}

		public class GridCell
		{
			public GridColumn Column { get; set; }
			public object Value { get; set; }
		}

		public class GridCellCollection : List<GridCell>
		{
			public GridCell this[string id]
			{
				get { return this.FirstOrDefault(c => c.Column.ID == id || c.Column.Bind == id); }
			}
		}
	}
}
