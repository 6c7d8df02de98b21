// Stand-in for the Welririx web application host (Welririx.UI.Web): no HTML and no HTTP. It keeps
// the open applets, their windows (views loaded from the .aspx/.ascx markup embedded in the project),
// their controls and pending message boxes, drives the applet lifecycle and prints what a clerk would see.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Xml.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Page = Welririx.UI.Web.Controls.Page;
using Label = Welririx.UI.Web.Controls.Label;

namespace Welririx.UI.Web
{
	/// <summary>A page or modal page of an applet: its code-behind and the controls of its markup.</summary>
	internal class View
	{
		public string Name;
		public string Title;
		public bool Modal;
		public bool Loaded;
		public Control CodeBehind;
		public readonly List<Control> Controls = new List<Control>();
		public readonly Dictionary<string, List<Control>> Swapped = new Dictionary<string, List<Control>>();
	}

	public class AppletHost
	{
		private static readonly Dictionary<Type, Type> s_Derived = new Dictionary<Type, Type>();
		private readonly List<ChildVisualApplet> m_Applets = new List<ChildVisualApplet>();
		private ChildVisualApplet m_Waiting;
		private EventDelegate m_WaitingCallback;
		private IDictionary m_WaitingButtons;
		private bool m_KeepEdits;

		public AppletHost(DataSet data, string userName, TextWriter output = null)
		{
			Store.Data = data;
			data.AcceptChanges();
			Output = output;
			SetUser(userName);
		}

		public List<string> Log { get; } = new List<string>();
		public TextWriter Output { get; set; }
		public IAccessUser User { get; private set; }
		public ChildVisualApplet Current { get { return m_Applets.LastOrDefault(); } }

		public void Print(string line)
		{
			Log.Add(line);
			if (Output != null)
				Output.WriteLine(line);
		}

		public void SetUser(string userName)
		{
			User = new AccessUser { UserName = userName };
			if (User.Load().HasFailed)
				Print("unknown user " + userName);
		}

		#region What a clerk does
		public Result Open(string applet, params object[] keys)
		{
			Type type = FindType(applet);
			if (type == null || !typeof(ChildVisualApplet).IsAssignableFrom(type))
				return Fail("no applet " + applet);
			return Start((ChildVisualApplet)Activator.CreateInstance(type), keys, null);
		}

		public Result Click(string handler, params string[] args)
		{
			ChildVisualApplet applet = Current;
			MethodInfo method = applet == null ? null : applet.GetType().GetMethod(handler, BindingFlags.Public | BindingFlags.Instance);
			if (method == null)
				return Fail("no handler " + handler);
			Control source = applet.Views.SelectMany(v => v.Controls).LastOrDefault(c => c.ID != null &&
				new[] { "Event", "DeleteEvent" }.Any(p => handler.Equals(Property(c, p))));
			if (Disabled(source))
				return Fail(source.ID + " is disabled");
			applet.Context.SourceID = source == null ? "" : source.ID;
			Grid grid = source as Grid;
			if (grid != null && handler == grid.DeleteEvent)
			{
				grid.State.DeletedKeys.Clear();
				grid.State.DeletedKeys.AddRange(grid.State.SelectedRows.Select(r => r.Key).ToList());
				grid.State.Rows.RemoveAll(r => r.Selected);
			}
			return Event(applet, () => Call(applet, method, args));
		}

		public Result Set(string id, string value)
		{
			if (Disabled(Find(Current, id, true)))
				return Fail(id + " is disabled");
			Result result = SetValue(Current, id, value);
			if (result.HasFailed)
				Print(result.Message);
			return result;
		}

		public Result Select(string gridId, params string[] keys)
		{
			Grid grid = Find(Current, gridId, true) as Grid;
			if (grid == null)
				return Fail("no grid " + gridId);
			foreach (GridState.GridRow row in grid.State.Rows)
				row.Selected = keys.Contains(Converter.CastToString(row.Key));
			return Result.Success;
		}

		public Result Update(string gridId, string key, string column, string value)
		{
			ChildVisualApplet applet = Current;
			Grid grid = Find(applet, gridId, true) as Grid;
			GridState.GridRow row = grid == null ? null : grid.State.Rows.FirstOrDefault(r => Converter.CastToString(r.Key) == key);
			GridState.GridCell cell = row == null ? null : row.Cells[column];
			if (cell == null)
				return Fail("no cell " + gridId + " " + key + " " + column);
			object old = cell.Value;
			cell.Value = value;
			grid.State.UpdatedRows.Add(row);
			m_KeepEdits = false;
			Result result = Event(applet, () => applet.RunUpdateGridRows(grid.State));
			if (!m_KeepEdits)
				cell.Value = old;
			grid.State.UpdatedRows.Clear();
			return result;
		}

		/// <summary>Answers with the value of the box's button of this name.</summary>
		public Result Answer(string button)
		{
			if (m_WaitingButtons != null && !m_WaitingButtons.Contains(button))
				return Fail("the box has no button " + button);
			return Resume("answer", new object[] { m_WaitingButtons == null ? button : m_WaitingButtons[button].ToString() });
		}

		/// <summary>Values of the form Bind=Value become the cells of one selected grid row (its key the first).</summary>
		public Result Return(params string[] values)
		{
			List<object> args = values.Where(v => !v.Contains("=")).Cast<object>().ToList();
			string[] cells = values.Where(v => v.Contains("=")).ToArray();
			if (cells.Length > 0)
			{
				GridState state = new GridState();
				foreach (string cell in cells)
				{
					string name = cell.Substring(0, cell.IndexOf('='));
					state.Columns.Add(new GridColumn(name, name, name));
				}
				state.AddRow(c => cells[state.Columns.IndexOf(c)].Substring(c.ID.Length + 1));
				state.Rows[0].Selected = true;
				args.Insert(0, state);
			}
			return Resume("return", args.ToArray());
		}

		public void Show()
		{
			if (Current != null)
				Current.Views.ForEach(Show);
		}

		public void Dump(string table)
		{
			Print("table " + table + ":");
			foreach (DataRow row in Store.Rows(table, r => true))
			{
				Print("  " + string.Join(" ", row.Table.Columns.Cast<DataColumn>()
					.Where(c => Store.Str(row, c.ColumnName).Length > 0)
					.Select(c => c.ColumnName + "=" + Store.Str(row, c.ColumnName))));
			}
		}
		#endregion

		#region Lifecycle
		private Result Start(ChildVisualApplet applet, object[] keys, EventDelegate callback)
		{
			applet.Host = this;
			applet.Callback = callback;
			applet.Context = new Context { CurrentUser = User, InstanceId = applet.GetType().Name + m_Applets.Count };
			m_Applets.Add(applet);
			Print("[open " + applet.GetType().Name + "]");
			MethodInfo initView = applet.GetType().GetMethods().First(m => m.Name == "InitView" && m.GetParameters().Length == keys.Length);
			Result result = Finish(applet, Invoke(() => applet.RunSetDefaultValues() + Call(applet, initView, keys)));
			if (m_Applets.Contains(applet) && applet.Views.Count == 0)
			{
				m_Applets.Remove(applet);
				Print("[" + applet.GetType().Name + " opened no window]");
			}
			return result;
		}

		/// <summary>One user event: state retrieved, bound control values into components, the handler, state saved.</summary>
		private Result Event(ChildVisualApplet applet, Func<Result> handler)
		{
			applet.Context.ControlValues = new Hashtable();
			foreach (Control control in applet.Views.SelectMany(v => v.Controls).Where(c => c.ID != null && c is IBoundControl))
				applet.Context.ControlValues[control.ID] = ValueOf(control);
			List<View> shown = applet.Views.Where(v => v.Loaded).ToList();
			Dictionary<Control, string> before = shown.SelectMany(v => v.Controls).ToDictionary(c => c, c => string.Join("\n", Describe(c)));
			Result result = applet.RunRetrieve();
			Bind(applet, true);
			result = Finish(applet, result + Invoke(handler));
			foreach (Control control in shown.Where(applet.Views.Contains).SelectMany(v => v.Controls).Where(c => !before.ContainsKey(c) || before[c] != string.Join("\n", Describe(c))))
				Describe(control).ForEach(Print);
			return result;
		}

		/// <summary>Saves the state, shows the components in the bound controls and loads the pages the applet opened.</summary>
		private Result Finish(ChildVisualApplet applet, Result result)
		{
			if (result.HasFailed)
				Print("result: " + result.Message);
			View shown = null;
			while (m_Applets.Contains(applet))
			{
				applet.RunSave();
				Bind(applet, false);
				if (shown != null)
					Show(shown);
				shown = applet.Views.FirstOrDefault(v => !v.Loaded);
				if (shown == null)
					break;
				shown.Loaded = true;
				Result loaded = applet.RunRetrieve() + Invoke(applet.RunInitialLoad);
				if (loaded.HasFailed)
					Print("result: " + loaded.Message);
				FillBoundGrids(applet, shown.Controls);
			}
			return result;
		}

		private Result Invoke(Func<Result> handler)
		{
			try
			{
				return handler() ?? Result.Success;
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Print("error: " + inner.GetType().Name + ": " + inner.Message);
				return new Result(2L, ResultSeverity.Critical, inner.Message);
			}
		}

		private Result Resume(string kind, object[] args)
		{
			ChildVisualApplet applet = m_Waiting;
			EventDelegate callback = m_WaitingCallback;
			if (callback == null)
				return Fail("nothing waits for an " + kind);
			m_Waiting = null;
			m_WaitingCallback = null;
			m_WaitingButtons = null;
			return Event(applet, () => callback(args));
		}

		private Result Fail(string message)
		{
			Print(message);
			return Result.Failed(message);
		}

		/// <summary>Calls a method with the script's arguments converted to its parameters (params object[] takes them all).</summary>
		private static Result Call(object target, MethodInfo method, object[] args)
		{
			ParameterInfo[] parameters = method.GetParameters();
			object[] values;
			if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
				values = new object[] { args };
			else
				values = parameters.Select((p, i) => i < args.Length ? ConvertTo(Key(args[i]), p.ParameterType) : null).ToArray();
			return method.Invoke(target, values) as Result ?? Result.Success;
		}

		private static object Key(object value)
		{
			int key;
			return value is string && int.TryParse((string)value, out key) ? key : value;
		}
		#endregion

		#region Services for the applets
		internal Page TopPage(ChildVisualApplet applet)
		{
			return applet.Views.Select(v => v.CodeBehind).OfType<Page>().LastOrDefault();
		}

		internal Result OpenView(ChildVisualApplet applet, string url, bool modal, bool replace)
		{
			string name = Path.GetFileName(url);
			View view = new View { Name = name, Modal = modal };
			if (Markup(name) == null)
				return Fail("no view " + name + ": the page does not open");
			if (replace && applet.Views.Count > 0)
			{
				View old = applet.Views[applet.Views.Count - 1];
				applet.Views.Remove(old);
				applet.PastViews.RemoveAll(v => v.Name == old.Name);
				applet.PastViews.Add(old);
			}
			else if (!modal)
			{
				applet.Views.Clear();
				applet.PastViews.Clear();
			}
			applet.Views.Add(view);
			view.CodeBehind = LoadMarkup(applet, view, name);
			Page page = view.CodeBehind as Page;
			view.Title = page != null && page.HeaderTitle != null ? page.HeaderTitle : view.Title;
			return Result.Success;
		}

		internal Result SwapView(ChildVisualApplet applet, string containerId, string url)
		{
			View view = applet.Views.LastOrDefault(v => v.Controls.Any(c => c.ID == containerId));
			if (view == null)
				return Fail("no container " + containerId);
			List<Control> old;
			if (view.Swapped.TryGetValue(containerId, out old))
				view.Controls.RemoveAll(old.Contains);
			int before = view.Controls.Count;
			if (LoadMarkup(applet, view, Path.GetFileName(url)) == null)
				return Fail("no view " + Path.GetFileName(url));
			view.Swapped[containerId] = view.Controls.GetRange(before, view.Controls.Count - before);
			FillBoundGrids(applet, view.Swapped[containerId]);
			return Result.Success;
		}

		internal Result Close(ChildVisualApplet applet, object[] values)
		{
			if (!m_Applets.Contains(applet))
				return Result.Success;
			applet.RunCleanUp();
			m_Applets.Remove(applet);
			applet.Views.Clear();
			applet.PastViews.Clear();
			Print("[closed " + applet.GetType().Name + "]");
			return applet.Callback == null || Current == null ? Result.Success : Event(Current, () => applet.Callback(values));
		}

		internal Result CloseModal(ChildVisualApplet applet, string method, object[] args)
		{
			View modal = applet.Views.LastOrDefault(v => v.Modal);
			if (modal != null)
			{
				applet.Views.Remove(modal);
				Print("[closed " + modal.Name + "]");
			}
			return Call(applet, applet.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance), args);
		}

		internal Result CallChild(ChildVisualApplet applet, string name, EventDelegate callback, object[] args)
		{
			Type type = FindType(name);
			if (type == null)
				return Request(applet, "applet " + name + "(" + string.Join(", ", args) + ")", callback);
			return Start((ChildVisualApplet)Activator.CreateInstance(type), args, callback);
		}

		internal Result Request(ChildVisualApplet applet, string what, EventDelegate callback)
		{
			Print("request: " + what + " (waiting for return)");
			m_Waiting = applet;
			m_WaitingCallback = callback;
			return Result.Success;
		}

		internal Result Message(ChildVisualApplet applet, string text, EventDelegate callback, IDictionary buttons)
		{
			Print("message: " + text + (callback == null ? "" : " (waiting for answer: " + string.Join(" | ", buttons.Keys.Cast<string>()) + ")"));
			if (callback != null)
			{
				m_Waiting = applet;
				m_WaitingCallback = callback;
				m_WaitingButtons = buttons;
			}
			return Result.Success;
		}

		internal Control Find(ChildVisualApplet applet, string id, bool exact)
		{
			return applet == null || id == null ? null : applet.Views.AsEnumerable().Reverse().Concat(applet.PastViews.AsEnumerable().Reverse()).SelectMany(v => v.Controls)
				.FirstOrDefault(c => c.ID != null && (exact ? c.ID == id : c.ID.Contains(id)));
		}

		internal static object ValueOf(Control control)
		{
			IBoundControl bound = control as IBoundControl;
			return bound == null ? null : bound.Value;
		}

		internal Result SetValue(ChildVisualApplet applet, string id, object value)
		{
			IBoundControl control = Find(applet, id, true) as IBoundControl;
			if (control == null)
				return Result.Failed("no control " + id);
			control.Value = value;
			if (!Fits(applet, (Control)control) || !string.IsNullOrEmpty(control.Bind) && !(control is Grid) && !SetPath(applet, control.Bind, control.Value))
				return Result.Failed("validation " + id + ": invalid value " + value);
			return Result.Success;
		}

		/// <summary>False, with a validation message for each, when an edit box of the open page is required and empty or its text does not fit.</summary>
		internal bool ValidatePage(ChildVisualApplet applet)
		{
			bool valid = true;
			foreach (EditBox box in applet.Views.Last().Controls.OfType<EditBox>().Where(b => b.Visible))
			{
				string message = box.Required && box.Text.Trim().Length == 0 ? "a value is required" : Fits(applet, box) ? null : "invalid value " + box.Text;
				if (message != null)
					applet.SetValidationMessage(box.ID, message);
				valid = valid && message == null;
			}
			return valid;
		}

		/// <summary>Whether the text of an edit box converts to its ValueType, else to the type of what it is bound to.</summary>
		private bool Fits(ChildVisualApplet applet, Control control)
		{
			EditBox box = control as EditBox;
			if (box == null || box.Text.Trim().Length == 0)
				return true;
			if (box.ValueType == "Decimal")
				return box.Value != null;
			object owner, converted;
			PropertyInfo property = BoundProperty(applet, box.Bind, out owner);
			return property == null || TryConvert(box.Text, property.PropertyType, out converted);
		}

		private static bool Disabled(Control control)
		{
			System.Web.UI.WebControls.WebControl web = control as System.Web.UI.WebControls.WebControl;
			return web != null && !web.Enabled;
		}

		internal Result Enable(ChildVisualApplet applet, string id, bool enabled)
		{
			System.Web.UI.WebControls.WebControl control = Find(applet, id, true) as System.Web.UI.WebControls.WebControl;
			if (control != null && control.Enabled != enabled)
			{
				control.Enabled = enabled;
				Print(id + (enabled ? " enabled" : " disabled"));
			}
			return Result.Success;
		}

		internal void RemoveDropDownItem(ChildVisualApplet applet, string id, string text)
		{
			DropDownBox box = Find(applet, id, true) as DropDownBox;
			if (box != null && box.Items.RemoveAll(i => i.Text == text) > 0)
				Print(id + ": item " + text + " removed");
		}

		internal void KeepGridEdits()
		{
			m_KeepEdits = true;
		}
		#endregion

		#region Views
		private static string Markup(string name)
		{
			foreach (Assembly assembly in Assemblies())
			{
				Stream stream = assembly.GetManifestResourceStream(name);
				if (stream != null)
					return new StreamReader(stream).ReadToEnd();
			}
			return null;
		}

		/// <summary>Creates the controls of the markup in the view, then its code-behind with their fields, and runs its OnInit and OnLoad.</summary>
		private Control LoadMarkup(ChildVisualApplet applet, View view, string name)
		{
			string text = Markup(name);
			if (text == null)
				return null;
			Match directive = Regex.Match(text, "<%@(.*?)%>", RegexOptions.Singleline);
			Func<string, string> attribute = a => Regex.Match(directive.Groups[1].Value, a + "=\"([^\"]*)\"").Groups[1].Value;
			view.Title = view.Title ?? attribute("Title");
			XElement root = XElement.Parse("<view xmlns:wx=\"urn:welririx\">" + text.Substring(directive.Index + directive.Length) + "</view>");
			Dictionary<string, object> ids = new Dictionary<string, object>();
			foreach (XElement element in root.Elements())
				AddControl(applet, view, element, null, ids);

			Type type = FindType(attribute("Inherits")) ?? typeof(Page);
			Control codeBehind = (Control)Activator.CreateInstance(type.IsAbstract ? Derived(type) : type);
			for (Type t = codeBehind.GetType(); t != null; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object control;
					if (ids.TryGetValue(field.Name, out control) && field.FieldType.IsInstanceOfType(control))
						field.SetValue(codeBehind, control);
				}
			}
			if (codeBehind is Page)
				((Page)codeBehind).OnCommand = command => command.Apply(this, applet);
			foreach (string step in new[] { "OnInit", "OnLoad" })
				typeof(Control).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(codeBehind, new object[] { EventArgs.Empty });
			return codeBehind;
		}

		private void AddControl(ChildVisualApplet applet, View view, XElement element, object parent, Dictionary<string, object> ids)
		{
			Type type = typeof(Grid).Assembly.GetType("Welririx.UI.Web.Controls." + element.Name.LocalName, true);
			object control = Activator.CreateInstance(type);
			foreach (XAttribute a in element.Attributes().Where(a => a.Name.LocalName != "runat"))
			{
				PropertyInfo property = type.GetProperty(a.Name.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				if (property != null && property.CanWrite)
					property.SetValue(control, ConvertTo(a.Value, property.PropertyType));
			}
			string id = (string)element.Attribute("id");
			if (id != null)
				ids[id] = control;
			if (control is GridColumn)
				((Grid)parent).Columns.Add((GridColumn)control);
			else if (control is DropDownItem)
				((DropDownBox)parent).Items.Add((DropDownItem)control);
			else
			{
				if (parent is NavigationBar)
					((NavigationBar)parent).Items.Add((Controls.Button)control);
				view.Controls.Add((Control)control);
			}
			foreach (XElement child in element.Elements())
				AddControl(applet, view, child, control, ids);
			UserControlContainer container = control as UserControlContainer;
			if (container != null && !string.IsNullOrEmpty(container.Src))
				SwapView(applet, container.ID, container.Src);
		}

		/// <summary>A code-behind declared abstract (as the .ascx ones are) gets the subclass that ASP.NET would compile.</summary>
		private static Type Derived(Type type)
		{
			Type derived;
			if (!s_Derived.TryGetValue(type, out derived))
			{
				TypeBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(type.Name + "_ascx"), AssemblyBuilderAccess.Run)
					.DefineDynamicModule(type.Name).DefineType(type.Name + "_ascx", TypeAttributes.Public, type);
				builder.DefineDefaultConstructor(MethodAttributes.Public);
				s_Derived[type] = derived = builder.CreateType();
			}
			return derived;
		}

		private void Show(View view)
		{
			Print("== " + view.Name + (string.IsNullOrEmpty(view.Title) ? "" : ": " + view.Title) + (view.Modal ? " (modal)" : ""));
			view.Controls.ForEach(c => Describe(c).ForEach(Print));
		}

		/// <summary>The lines that show a control as the clerk sees it (none for a hidden one).</summary>
		private static List<string> Describe(Control control)
		{
			List<string> lines = new List<string>();
			if (!control.Visible || control.ID == null || control is Controls.Button)
				return lines;
			string state = control is System.Web.UI.WebControls.WebControl && !((System.Web.UI.WebControls.WebControl)control).Enabled ? " (disabled)" : "";
			if (control is Grid)
			{
				GridState grid = ((Grid)control).State;
				lines.Add("  " + control.ID + state + ": " + string.Join(" | ", grid.Columns.Where(c => !c.HideAlways).Select(c => c.ID)));
				foreach (GridState.GridRow row in grid.Rows)
					lines.Add("    " + (row.Selected ? "* " : "  ") + string.Join(" | ", row.Cells.Where(c => !c.Column.HideAlways).Select(c => Converter.CastToString(c.Value))));
			}
			else if (control is NavigationBar)
				lines.Add("  " + control.ID + ": " + string.Join(" ", ((NavigationBar)control).Items.Where(b => b.Visible).Select(b => "[" + b.ID + (b.Enabled ? "" : " disabled") + "]")));
			else if (control is IBoundControl || control is TextButton)
				lines.Add("  " + control.ID + state + ": " + (control is TextButton ? ((TextButton)control).Text : Converter.CastToString(ValueOf(control))).Trim().Replace("\n", " / "));
			foreach (Label label in control.Controls.OfType<Label>())
				lines.Add("    " + label.Text);
			return lines;
		}
		#endregion

		#region Binding
		/// <summary>Bound controls to their components (before an event) or components to the controls (after it).</summary>
		private void Bind(ChildVisualApplet applet, bool toComponents)
		{
			foreach (Control control in applet.Views.SelectMany(v => v.Controls).Where(c => c is IBoundControl && !(c is Grid)).ToList())
			{
				IBoundControl bound = (IBoundControl)control;
				if (string.IsNullOrEmpty(bound.Bind))
					continue;
				if (toComponents)
					SetPath(applet, bound.Bind, bound.Value);
				else if (Resolves(applet.CompList, bound.Bind) && Fits(applet, control))
					bound.Value = GetPath(applet.CompList, bound.Bind);
			}
		}

		private static void FillBoundGrids(ChildVisualApplet applet, IEnumerable<Control> controls)
		{
			foreach (Grid grid in controls.OfType<Grid>().Where(g => !string.IsNullOrEmpty(g.Bind)))
			{
				IEnumerable items = GetPath(applet.CompList, grid.Bind) as IEnumerable;
				if (items == null)
					continue;
				grid.State.Rows.Clear();
				foreach (object item in items)
				{
					object current = item;
					grid.State.AddRow(c => GetPath(current, current.GetType().GetProperty(c.Bind.Split('.')[0]) == null && c.Bind.Contains(".")
						? c.Bind.Substring(c.Bind.IndexOf('.') + 1) : c.Bind));
				}
			}
		}

		private static object Member(object owner, string name)
		{
			if (owner is ComponentList)
				return ((ComponentList)owner).GetByID(name);
			PropertyInfo property = owner == null ? null : owner.GetType().GetProperty(name);
			return property == null ? null : property.GetValue(owner);
		}

		private static object GetPath(object owner, string path)
		{
			foreach (string name in path.Split('.'))
				owner = Member(owner, name);
			return owner;
		}

		private static bool Resolves(object owner, string path)
		{
			int dot = path.LastIndexOf('.');
			object parent = dot < 0 ? owner : GetPath(owner, path.Substring(0, dot));
			return parent != null && (parent is ComponentList || parent.GetType().GetProperty(path.Substring(dot + 1)) != null);
		}

		private static PropertyInfo BoundProperty(ChildVisualApplet applet, string path, out object owner)
		{
			int dot = path == null ? -1 : path.LastIndexOf('.');
			owner = dot < 0 ? null : GetPath(applet.CompList, path.Substring(0, dot));
			return owner == null ? null : owner.GetType().GetProperty(path.Substring(dot + 1));
		}

		/// <summary>Sets the bound property; false when the value does not convert to its type (the property keeps its value).</summary>
		private static bool SetPath(ChildVisualApplet applet, string path, object value)
		{
			object owner, converted;
			PropertyInfo property = BoundProperty(applet, path, out owner);
			if (property == null || !property.CanWrite)
				return true;
			if (!TryConvert(value, property.PropertyType, out converted))
				return false;
			property.SetValue(owner, converted);
			return true;
		}

		private static bool TryConvert(object value, Type type, out object converted)
		{
			try
			{
				converted = ConvertTo(value, type);
				return true;
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
			{
				converted = null;
				return false;
			}
		}

		private static object ConvertTo(object value, Type type)
		{
			return Store.ConvertTo(value, type);
		}

		private static object Property(object owner, string name)
		{
			PropertyInfo property = owner.GetType().GetProperty(name);
			return property == null ? null : property.GetValue(owner);
		}
		#endregion

		#region Types
		private static IEnumerable<Assembly> Assemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic &&
				(a == typeof(AppletHost).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "Welririx")));
		}

		private static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			return Assemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
				?? Assemblies().SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == name && typeof(ChildVisualApplet).IsAssignableFrom(t));
		}
		#endregion
	}
}
