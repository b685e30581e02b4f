// Stand-in for the Welririx event layer (Welririx.UI.Web.Events): the callback delegate and the
// commands an applet sends to its page.
using System;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Events
{
	public delegate Result EventDelegate(params object[] p_objParams);

	/// <summary>
	/// A command sent to a page; it acts on the window that shows the page.
	/// </summary>
	public abstract class Command
	{
		public abstract Result Execute(Window p_objWindow);
	}

	public class CmdShowMessageBox
	{
		public enum MessageBoxType
		{
			OK,
			YesNoCancel,
			Information,
			Critical
		}

		public enum MessageBoxButton
		{
			YesNo,
			No,
			Cancel
		}
	}

	/// <summary>
	/// Sets enabled, visible or required on a control.
	/// </summary>
	public class CmdSetControlAttribute : Command
	{
		private readonly string m_ControlID;
		private readonly string m_Attribute;
		private readonly object m_Value;

		public CmdSetControlAttribute(string p_sControlID, string p_sAttribute, object p_objValue)
		{
			m_ControlID = p_sControlID;
			m_Attribute = p_sAttribute;
			m_Value = p_objValue;
		}

		public override Result Execute(Window p_objWindow)
		{
			return p_objWindow.SetAttribute(m_ControlID, m_Attribute, m_Value);
		}
	}

	/// <summary>
	/// Shows a validation message at a control.
	/// </summary>
	public class CmdSetValidationMsg : Command
	{
		private readonly string m_ControlID;
		private readonly string m_Message;

		public CmdSetValidationMsg(string p_sControlID, string p_sMessage)
		{
			m_ControlID = p_sControlID;
			m_Message = p_sMessage;
		}

		public override Result Execute(Window p_objWindow)
		{
			return p_objWindow.SetValidationMessage(m_ControlID, m_Message);
		}
	}
}
