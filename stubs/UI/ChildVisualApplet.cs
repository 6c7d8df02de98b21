// Stand-in for the Welririx visual applet base (Welririx.UI.Web): the lifecycle hooks the applets
// override and the page, control, state, window and message services, all served by AppletHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
	/// <summary>
	/// Base for applets run by the test host. Lifecycle hooks run through internal Run wrappers.
	/// Control reads, writes and enabling, window opening and closing, child calls and message
	/// boxes are passed to the AppletHost in Host. State values sit in a private dictionary that
	/// gives null for a missing key.
	/// </summary>
	public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
	public enum PageValidationMode { Automatic, Manual }

	public class VisualDelegate
	{
		public string Bind { get; set; }
	}

	public abstract class ChildVisualApplet
	{
		private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();

		internal AppletHost Host;
		internal EventDelegate Callback;
		internal readonly List<View> Views = new List<View>();
		/// <summary>Pages this window showed before: their controls keep their values for the applet.</summary>
		internal readonly List<View> PastViews = new List<View>();

		protected ChildVisualApplet()
		{
			CompList = new ComponentList(null);
		}

		public ComponentList CompList { get; private set; }
		public Context Context { get; internal set; }
		public Context VContext { get { return Context; } }
		public IAccessUser CurrentUser { get { return Context.CurrentUser; } }
		public string PagePath { get { return "CDR/Building"; } }
		public Welririx.UI.Web.Controls.Page Page { get { return Host.TopPage(this); } }
		public bool PerformToWindow { get; set; }
		public PageValidationMode PageValidationMode { get; set; }
		public bool IsClean { get; set; }
		/// <summary>The child applets' delegates of the page: none in this host.</summary>
		public IEnumerable ChildDelegates { get { return new ArrayList(); } }
		protected virtual string PageUrl { get { return ""; } }

		#region Lifecycle
		protected virtual Result RetrieveStateSettings() { return Result.Success; }
		protected virtual void SaveStateSettings(bool final) { }
		protected virtual void CleanUpStateSettings() { }
		protected virtual Result SetDefaultValues() { return Result.Success; }
		protected virtual Result InitialLoad() { return Result.Success; }
		public virtual Result InitView(object objKey) { return Result.Success; }
		protected virtual Result UpdateGridRows(GridState gridState) { return Result.Success; }

		public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			return Result.Success;
		}

		internal Result RunRetrieve() { return RetrieveStateSettings(); }
		internal void RunSave() { SaveStateSettings(false); }
		internal void RunCleanUp() { CleanUpStateSettings(); }
		internal Result RunSetDefaultValues() { return SetDefaultValues(); }
		internal Result RunInitialLoad() { return InitialLoad(); }
		internal Result RunUpdateGridRows(GridState gridState) { return UpdateGridRows(gridState); }
		#endregion

		#region Components and strings
		public object NewComponent(string typeName, IAccessUser user)
		{
			return ServerApplication.NewComponent(typeName, null, user);
		}

		public T NewComponent<T>()
		{
			return ServerApplication.NewComponent<T>(CurrentUser);
		}

		public string LoadLocalString(string key, params object[] args)
		{
			return string.Format(ServerApplication.Strings.LoadLocalString(key, this), args);
		}
		#endregion

		#region State values
		public object GetStateValue(string key)
		{
			object value;
			return m_State.TryGetValue(key, out value) ? value : null;
		}

		public T GetStateValue<T>(string key)
		{
			return (T)GetStateValue(key);
		}

		public void SaveStateValue(string key, object value)
		{
			m_State[key] = value;
		}

		public void ClearStateValue(string key)
		{
			m_State.Remove(key);
		}
		#endregion

		#region Controls
		public Control FindControl(string id)
		{
			return Host.Find(this, id, true);
		}

		public T FindControl<T>(string id) where T : Control
		{
			return FindControl(id) as T;
		}

		public string GetDecoratedName(string id)
		{
			Control control = Host.Find(this, id, false);
			return control == null ? id : control.ID;
		}

		public object GetControlValue(string id)
		{
			return AppletHost.ValueOf(Host.Find(this, id, true));
		}

		public T GetControlValue<T>(string id)
		{
			return (T)GetControlValue(id);
		}

		public object GetControlValueContaining(string id)
		{
			return AppletHost.ValueOf(Host.Find(this, id, false));
		}

		public T GetControlValueContaining<T>(string id)
		{
			return (T)GetControlValueContaining(id);
		}

		public Result SetControlValue(string id, object value)
		{
			return Host.SetValue(this, id, value);
		}

		public Result SetControlValueContaining(string id, object value)
		{
			return Host.SetValue(this, GetDecoratedName(id), value);
		}

		public Result EnableControl(string id, bool enabled)
		{
			return Host.Enable(this, id, enabled);
		}

		public Result SetValidationMessage(string id, string message)
		{
			Host.Print("validation " + id + ": " + message);
			return Result.Success;
		}

		public bool ValidatePageControls()
		{
			return Host.ValidatePage(this);
		}

		public Result ValidateChildApplets()
		{
			return Result.Success;
		}

		public Result ToChildApplets()
		{
			return Result.Success;
		}

		public object GetDelegateProperty(VisualDelegate visualDelegate, string property)
		{
			return null;
		}
		#endregion

		#region Windows
		public Result OpenWindow(string url, int width, int height)
		{
			return Host.OpenView(this, url, false, false);
		}

		public Result OpenModalWindow(string url, int width, int height, string title)
		{
			return Host.OpenView(this, url, true, false);
		}

		public Result OpenModalPopupWindow(string url, int width, int height, string title)
		{
			return Host.OpenView(this, url, true, false);
		}

		public Result SetViewPage(string url)
		{
			return Host.OpenView(this, url, Views.Count > 0 && Views[Views.Count - 1].Modal, true);
		}

		public Result SwapView(string containerId, string url)
		{
			return Host.SwapView(this, containerId, url);
		}

		public Result CloseView(bool close, params object[] values)
		{
			return Host.Close(this, values);
		}

		public Result CloseModalView(string method, params object[] args)
		{
			return Host.CloseModal(this, method, args);
		}

		public Result CloseModalView(bool close, object[] values)
		{
			return Host.Close(this, values);
		}

		public Result CallChildApplet(string applet, EventDelegate callback, params object[] args)
		{
			return Host.CallChild(this, applet, callback, args);
		}

		public Result CallChildApplet(VisualDelegate visualDelegate, string method, params object[] args)
		{
			return Result.Success;
		}

		public Result OpenGenericSearchWindow(EventDelegate callback, bool single, bool modal, string component, string column)
		{
			return Host.Request(this, "generic search " + component + " (" + column + ")", callback);
		}
		#endregion

		#region Message boxes
		public Result OpenMessageBox(string text)
		{
			return Host.Message(this, text, null, null);
		}

		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type)
		{
			return Host.Message(this, text, null, null);
		}

		/// <summary>An OkCancel box answers OK as OKCancelOK.</summary>
		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton defaultButton)
		{
			Dictionary<string, CmdShowMessageBox.MessageBoxButton> buttons = new Dictionary<string, CmdShowMessageBox.MessageBoxButton> { { "OK", CmdShowMessageBox.MessageBoxButton.OK } };
			if (type == CmdShowMessageBox.MessageBoxType.OkCancel)
			{
				buttons["OK"] = CmdShowMessageBox.MessageBoxButton.OKCancelOK;
				buttons["Cancel"] = CmdShowMessageBox.MessageBoxButton.Cancel;
			}
			return Host.Message(this, text, callback, buttons);
		}

		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, string title, string icon, EventDelegate callback, CmdShowMessageBox.MessageBoxButton[] buttons)
		{
			return Host.Message(this, text, callback, buttons.ToDictionary(b => b.ToString()));
		}

		public void OpenErrorBox(Exception e)
		{
			Host.Print("error: " + e.Message);
		}
		#endregion
	}
}
