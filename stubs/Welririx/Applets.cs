// Stand-in for the Welririx applet framework (Welririx.UI.Web): the applet base classes that the
// host drives. Each member hands its work to the host stand-in (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// The components an applet works on, by ID.
	/// </summary>
	public class ComponentList
	{
		private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();
		private readonly VisualApplet m_Applet;

		public ComponentList(VisualApplet p_objApplet)
		{
			m_Applet = p_objApplet;
		}

		public void Add(string p_sMoniker, string p_sID)
		{
			m_Components[p_sID] = Host.Current.NewComponent(p_sMoniker, m_Applet.CurrentUser);
		}

		public void Add(object p_objComponent, string p_sID)
		{
			m_Components[p_sID] = p_objComponent;
		}

		public object GetByID(string p_sID)
		{
			object objComponent;
			return m_Components.TryGetValue(p_sID, out objComponent) ? objComponent : null;
		}
	}

	/// <summary>
	/// The context of the event being handled.
	/// </summary>
	public class VisualContext
	{
		public string SourceID { get; set; }
		public IAccessUser CurrentUser { get; set; }
		public IDictionary ControlValues { get; set; }
		public object Data { get; set; }
		public Welririx.UI.Web.Controls.Page Page { get; set; }
	}

	/// <summary>
	/// A contained child applet as its container sees it.
	/// </summary>
	public class VisualDelegate
	{
		public VisualApplet AppletID { get; set; }
		public string Moniker { get; set; }
		public string Bind { get; set; }
	}

	public abstract class VisualApplet
	{
		#region Members
		private readonly Dictionary<string, object> m_State = new Dictionary<string, object>();
		private readonly ComponentList m_CompList;
		internal Window m_Window;
		internal VisualApplet m_Opener;
		internal EventDelegate m_Callback;
		internal VisualContext m_OpenerContext;
		#endregion

		protected VisualApplet()
		{
			m_CompList = new ComponentList(this);
			VContext = new VisualContext();
		}

		#region Properties
		protected virtual string PageUrl
		{
			get { return ""; }
		}

		/// <summary>
		/// The URL the host loads for this applet's window.
		/// </summary>
		public string Url
		{
			get { return PageUrl; }
		}

		protected string PagePath
		{
			get { return "~"; }
		}

		public ComponentList CompList
		{
			get { return m_CompList; }
		}

		public IAccessUser CurrentUser
		{
			get { return Host.Current.User; }
		}

		public VisualContext VContext { get; set; }

		/// <summary>
		/// The window that shows this applet.
		/// </summary>
		public Window Window
		{
			get { return m_Window; }
		}

		protected Welririx.UI.Web.Controls.Page Page
		{
			get { return m_Window == null ? null : m_Window.Page; }
		}
		#endregion

		#region Life
		protected internal virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		protected internal virtual void CleanUpStateSettings()
		{
			m_State.Clear();
		}

		protected internal virtual Result InitialLoad()
		{
			return Result.Success;
		}

		public virtual Result InitView()
		{
			return Result.Success;
		}

		public virtual Result InitView(object p_objParameter)
		{
			return Result.Success;
		}
		#endregion

		#region Components and strings
		protected object NewComponent(string p_sMoniker)
		{
			return Host.Current.NewComponent(p_sMoniker, CurrentUser);
		}

		protected object NewComponent(string p_sMoniker, IAccessUser p_objUser)
		{
			return Host.Current.NewComponent(p_sMoniker, p_objUser);
		}

		protected string LoadLocalString(string p_sID)
		{
			return Host.Current.GetMessage(p_sID) ?? p_sID;
		}

		protected Result LoadLocalString(ref string p_sText, string p_sID, params string[] p_arrFillers)
		{
			string sText = Host.Current.GetMessage(p_sID);
			if (sText == null)
			{
				return new Result(this, 1, ResultSeverity.Failure, "No text for " + p_sID);
			}
			p_sText = String.Format(sText, p_arrFillers);
			return Result.Success;
		}

		protected Result SetComponentProperty(string p_sBind, object p_objValue)
		{
			return Binder.SetBound(this, p_sBind, p_objValue);
		}
		#endregion

		#region Controls
		protected Control FindControl(string p_sID)
		{
			return m_Window == null ? null : m_Window.FindControl(p_sID);
		}

		protected string GetDecoratedName(string p_sID)
		{
			return m_Window == null ? p_sID : m_Window.GetDecoratedName(p_sID);
		}

		protected object GetControlValue(string p_sName)
		{
			return m_Window == null ? null : m_Window.GetValue(p_sName, false);
		}

		protected object GetControlValueContaining(string p_sPart)
		{
			return m_Window == null ? null : m_Window.GetValue(p_sPart, true);
		}

		protected object GetControlValContaining(string p_sPart)
		{
			return GetControlValueContaining(p_sPart);
		}

		protected Result SetControlValue(string p_sName, object p_objValue)
		{
			return m_Window.SetValue(p_sName, p_objValue, false);
		}

		protected Result SetControlValueContaining(string p_sPart, object p_objValue)
		{
			return m_Window.SetValue(p_sPart, p_objValue, true);
		}

		protected Result SetControlAttribute(string p_sID, string p_sAttribute, object p_objValue)
		{
			return m_Window.SetAttribute(p_sID, p_sAttribute, p_objValue);
		}

		protected Result SwapView(string p_sContainer, string p_sUrl)
		{
			return m_Window.SwapView(p_sContainer, p_sUrl);
		}
		#endregion

		#region State
		protected object GetStateValue(string p_sKey)
		{
			object objValue;
			return m_State.TryGetValue(p_sKey, out objValue) ? objValue : null;
		}

		protected T GetStateValue<T>(string p_sKey)
		{
			object objValue = GetStateValue(p_sKey);
			return objValue == null ? default(T) : (T)objValue;
		}

		protected void SaveStateValue(string p_sKey, object p_objValue)
		{
			m_State[p_sKey] = p_objValue;
		}

		protected void ClearStateValue(string p_sKey)
		{
			m_State.Remove(p_sKey);
		}
		#endregion

		#region Windows and children
		protected Result CallChildApplet(string p_sMoniker, EventDelegate p_objCallback, params object[] p_arrArgs)
		{
			return Host.Current.CallChildApplet(this, p_sMoniker, p_objCallback, p_arrArgs);
		}

		protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_eType)
		{
			return Host.Current.ShowMessageBox(this, p_sMessage, "", p_eType, null, null);
		}

		protected Result OpenMessageBox(string p_sMessage, EventDelegate p_objCallback, CmdShowMessageBox.MessageBoxButton p_eDefault)
		{
			return Host.Current.ShowMessageBox(this, p_sMessage, "", null, p_objCallback, p_eDefault);
		}

		protected Result OpenMessageBox(string p_sMessage, CmdShowMessageBox.MessageBoxType p_eType, string p_sTitle, string p_sHelp, EventDelegate p_objCallback, CmdShowMessageBox.MessageBoxButton? p_eDefault)
		{
			return Host.Current.ShowMessageBox(this, p_sMessage, p_sTitle, p_eType, p_objCallback, p_eDefault);
		}

		protected Result OpenGenericSearchWindow(EventDelegate p_objCallback, bool p_bModal, bool p_bSingleSelect)
		{
			return Host.Current.CallChildApplet(this, Host.EmployeeSearchMoniker, p_objCallback, new object[0]);
		}

		protected VisualDelegate FindChild(string p_sMoniker)
		{
			return m_Window == null ? null : m_Window.FindChild(p_sMoniker);
		}

		protected object GetDelegateProperty(VisualDelegate p_objDelegate, string p_sProperty)
		{
			PropertyInfo objProperty = p_objDelegate.AppletID.GetType().GetProperty(p_sProperty);
			return objProperty == null ? null : objProperty.GetValue(p_objDelegate.AppletID, null);
		}

		public static Result CallEventProc(VisualApplet p_objApplet, string p_sMoniker, string p_sEvent, object p_objData, object p_objArgument, Welririx.UI.Web.Controls.Page p_objPage, object p_objExtra)
		{
			return Host.Current.Raise(p_objApplet, p_sEvent, new object[0]);
		}
		#endregion
	}

	/// <summary>
	/// An applet that opens in a modal window over its opener.
	/// </summary>
	public abstract class ChildVisualApplet : VisualApplet
	{
		protected Result OpenModalWindow(string p_sUrl, int p_iWidth, int p_iHeight, string p_sTitle)
		{
			return Host.Current.OpenWindow(this, p_sUrl, p_sTitle, true);
		}

		protected Result CloseModalView()
		{
			return Host.Current.CloseWindow(this, new object[0]);
		}

		protected Result CloseModalView(params object[] p_arrValues)
		{
			return Host.Current.CloseWindow(this, p_arrValues ?? new object[0]);
		}

		protected Result CloseModalView(bool p_bPassValues, params object[] p_arrValues)
		{
			return Host.Current.CloseWindow(this, p_arrValues ?? new object[0]);
		}

		protected bool ValidatePageControls()
		{
			return m_Window != null && m_Window.Validate();
		}
	}

	/// <summary>
	/// An applet shown inside a host page (a scheduled task's configuration).
	/// </summary>
	public abstract class ContainedVisualApplet : VisualApplet
	{
		public virtual Result OnValidate()
		{
			return Result.Success;
		}

		public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int p_iTaskKey, object p_objExtra)
		{
			return Host.Current.OpenWindow(this, PageUrl, p_Id, false);
		}
	}

	/// <summary>
	/// An applet that views one record of a component in its own window.
	/// </summary>
	public abstract class InfoViewerApplet : VisualApplet
	{
		private int m_Key;
		private string m_ComponentID;

		protected Result InitInfoViewer(int p_iKey, string p_sComponentID)
		{
			m_Key = p_iKey;
			m_ComponentID = p_sComponentID;
			return Result.Success;
		}

		public virtual Result InfoNextButtonClicked(object p_objKey, bool p_bWindowClosed)
		{
			m_Key = Converter.CastToInt(p_objKey);
			return Result.Success;
		}

		public virtual Result InfoPreviousButtonClicked(object p_objKey, bool p_bWindowClosed)
		{
			m_Key = Converter.CastToInt(p_objKey);
			return Result.Success;
		}

		/// <summary>
		/// The viewer's Next and Previous buttons: step through the keys of the records beside the
		/// viewed one (an arrangement's: the account's arrangements).
		/// </summary>
		public Result OnInfoNext()
		{
			int iKey = Host.Current.Business.Neighbour(CompList.GetByID(m_ComponentID), m_Key, 1);
			return iKey > 1 ? InfoNextButtonClicked(iKey, false) : Result.Success;
		}

		public Result OnInfoPrevious()
		{
			int iKey = Host.Current.Business.Neighbour(CompList.GetByID(m_ComponentID), m_Key, -1);
			return iKey > 1 ? InfoPreviousButtonClicked(iKey, false) : Result.Success;
		}

		protected Result OpenWindow(string p_sUrl, int p_iWidth, int p_iHeight)
		{
			return Host.Current.OpenWindow(this, p_sUrl, GetType().Name, false);
		}
	}

	/// <summary>
	/// A list on the host's to-do page.
	/// </summary>
	public interface IToDoList
	{
		Result InitializeToDoListGrid(Grid p_objGrid, IAccessUser p_objUser, StringDictionary p_objParameters);
		Result PopulateToDoListActionCommands(MenuCommandCollection p_objCommands);
		Result UpdateToDoListGrid(string p_sGridID, GridState p_objState, IAccessUser p_objUser, StringDictionary p_objParameters);
	}
}
