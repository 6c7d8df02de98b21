// Stand-in for the Welririx page commands (Welririx.UI.Web): what an applet asks the browser to do
// through Page.AddCommand; the stand-in host applies them to its controls and prints them.
namespace Welririx.UI.Web
{
	/// <summary>
	/// Commands that an applet passes to Page.AddCommand, each turned by Apply into a host call.
	/// They set a value, enable a button, drop a drop-down item or print a message. An attribute
	/// command sets the value whatever attribute it names, and a focus command does nothing.
	/// </summary>
	public abstract class PageCommand
	{
		internal abstract void Apply(AppletHost host, ChildVisualApplet applet);
	}

	public class CmdShowMessageBox
	{
		public enum MessageBoxType { ION_OK, OkCancel, OkiCancelButtons, Warning }
		public enum MessageBoxButton { OK, Cancel, Cancel2, OKCancelOK, OKCancelDefaultOK }
	}

	public class CmdSetPageLevelMsg : PageCommand
	{
		private readonly string m_Message;

		public CmdSetPageLevelMsg(string id, string message, bool information)
		{
			m_Message = message;
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
			host.Print("page message: " + m_Message);
		}
	}

	public class CmdSetValidationMsg : PageCommand
	{
		private readonly string m_Id, m_Message;

		public CmdSetValidationMsg(string id, string message)
		{
			m_Id = id;
			m_Message = message;
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
			host.Print("validation " + m_Id + ": " + m_Message);
		}
	}

	public class CmdSetFocus : PageCommand
	{
		public CmdSetFocus(string id)
		{
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
		}
	}

	public class CmdSetInternalButtonDisabled : PageCommand
	{
		private readonly string m_Id;
		private readonly bool m_Disabled;

		public CmdSetInternalButtonDisabled(string id, bool disabled)
		{
			m_Id = id;
			m_Disabled = disabled;
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
			host.Enable(applet, m_Id, !m_Disabled);
		}
	}

	public class CmdSetDropDownBoxSelectedValue : PageCommand
	{
		private readonly string m_Id, m_Value;

		public CmdSetDropDownBoxSelectedValue(string id, string value)
		{
			m_Id = id;
			m_Value = value;
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
			host.SetValue(applet, m_Id, m_Value);
		}
	}

	public class CmdSetControlAttribute : PageCommand
	{
		private readonly string m_Id;
		private readonly object m_Value;

		/// <summary>The attribute "TextValueNoFire" sets the control's value.</summary>
		public CmdSetControlAttribute(string id, string attribute, object value)
		{
			m_Id = id;
			m_Value = value;
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
			host.SetValue(applet, m_Id, m_Value);
		}
	}

	public class CmdRemoveDropDownSelection : PageCommand
	{
		private readonly string m_Id, m_Text;

		public CmdRemoveDropDownSelection(string id, string text)
		{
			m_Id = id;
			m_Text = text;
		}

		internal override void Apply(AppletHost host, ChildVisualApplet applet)
		{
			host.RemoveDropDownItem(applet, m_Id, m_Text);
		}
	}
}
