// Stand-in for the Welririx application server that hosts the applets: it creates components
// and applets by moniker, opens and closes windows, routes events to applet methods, shows
// message boxes and plays the host's to-do list and scheduled-task pages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>
	/// A message box waiting for an answer.
	/// </summary>
	public class MessageBox
	{
		public string Text { get; set; }
		public string Title { get; set; }
		public string[] Buttons { get; set; }
		public string DefaultButton { get; set; }
		internal EventDelegate Callback;
		internal VisualApplet Applet;
		internal VisualContext Context;
	}

	public class Host
	{
		#region Members
		public const string EmployeeSearchMoniker = "Welririx.Billing.EmployeeSearchApplet";
		private readonly List<Window> m_Windows = new List<Window>();
		private readonly Queue<Window> m_PendingLoads = new Queue<Window>();
		private readonly Dictionary<string, string> m_Messages = new Dictionary<string, string>();
		private readonly string m_ViewFolder;
		#endregion

		/// <summary>
		/// Starts a host on a data file, logged in as an employee, with the views and texts in a folder.
		/// </summary>
		public Host(string p_sDataFile, string p_sEmployeeID, string p_sViewFolder)
		{
			Current = this;
			m_ViewFolder = p_sViewFolder;
			foreach (string sFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Welririx*.dll"))
			{
				Assembly.Load(AssemblyName.GetAssemblyName(sFile));
			}
			XmlDocument objMessages = new XmlDocument();
			objMessages.Load(Path.Combine(p_sViewFolder, "Messages.xml"));
			foreach (XmlElement objMessage in objMessages.DocumentElement.ChildNodes.OfType<XmlElement>())
			{
				m_Messages[objMessage.GetAttribute("id")] = objMessage.InnerText;
			}
			Business = new BusinessStore(p_sDataFile);
			User = Business.LogIn(p_sEmployeeID);
		}

		#region Properties
		public static Host Current { get; set; }
		public BusinessStore Business { get; private set; }
		public IAccessUser User { get; private set; }
		public MessageBox Box { get; private set; }

		/// <summary>
		/// The values the last closed window returned, and its title.
		/// </summary>
		public object[] Returned { get; set; }
		public string ReturnedFrom { get; private set; }

		/// <summary>
		/// The result of the last thing the user did.
		/// </summary>
		public Result LastResult { get; private set; }

		public IList<Window> Windows
		{
			get { return m_Windows; }
		}

		public Window Top
		{
			get { return m_Windows.Count == 0 ? null : m_Windows[m_Windows.Count - 1]; }
		}

		/// <summary>
		/// The to-do list's action commands, when a to-do list is open.
		/// </summary>
		public MenuCommandCollection ToDoCommands { get; private set; }
		#endregion

		#region Types, components and texts
		public Type FindType(string p_sName)
		{
			foreach (Assembly objAssembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type objType = objAssembly.GetType(p_sName);
				if (objType != null) return objType;
			}
			throw new TypeLoadException("No type " + p_sName);
		}

		public object NewComponent(string p_sMoniker, IAccessUser p_objUser)
		{
			object objComponent = Activator.CreateInstance(FindType(p_sMoniker));
			BusinessComponent objBusiness = objComponent as BusinessComponent;
			if (objBusiness != null) objBusiness.Attach(Business, p_objUser);
			return objComponent;
		}

		public VisualApplet CreateApplet(string p_sMoniker)
		{
			return (VisualApplet)Activator.CreateInstance(FindType(p_sMoniker));
		}

		public string ViewFile(string p_sUrl)
		{
			return Path.Combine(m_ViewFolder, Path.GetFileName(p_sUrl.Replace('\\', '/')));
		}

		/// <summary>
		/// A message text by ID, or null when there is none.
		/// </summary>
		public string GetMessage(string p_sID)
		{
			string sText;
			return p_sID != null && m_Messages.TryGetValue(p_sID, out sText) ? sText : null;
		}
		#endregion

		#region Applets and windows
		/// <summary>
		/// Opens an applet as the user would: create it, set its defaults, and start its view with the arguments.
		/// </summary>
		public Result Open(string p_sMoniker, params object[] p_arrArgs)
		{
			VisualApplet objApplet = CreateApplet(p_sMoniker);
			return Remember(Start(objApplet, p_arrArgs));
		}

		private Result Start(VisualApplet p_objApplet, object[] p_arrArgs)
		{
			Result result = p_objApplet.SetDefaultValues();
			return result + Invoke(p_objApplet, "InitView", p_arrArgs, true);
		}

		public Result CallChildApplet(VisualApplet p_objOpener, string p_sMoniker, EventDelegate p_objCallback, object[] p_arrArgs)
		{
			VisualApplet objChild = CreateApplet(p_sMoniker);
			objChild.m_Opener = p_objOpener;
			objChild.m_Callback = p_objCallback;
			objChild.m_OpenerContext = p_objOpener.VContext;
			return Start(objChild, p_arrArgs ?? new object[] { null });
		}

		public Result OpenWindow(VisualApplet p_objApplet, string p_sUrl, string p_sTitle, bool p_bModal)
		{
			Window objWindow = new Window(p_objApplet, p_sTitle, p_bModal);
			Result result = objWindow.Load(p_sUrl);
			if (!result.IsSuccess) return result;
			p_objApplet.m_Window = objWindow;
			m_Windows.Add(objWindow);
			m_PendingLoads.Enqueue(objWindow);
			return result;
		}

		/// <summary>
		/// Loads the windows opened during the last request, as a page loads once the request that
		/// opened it is done: InitialLoad, then the bound controls.
		/// </summary>
		private Result LoadPending()
		{
			Result result = Result.Success;
			while (m_PendingLoads.Count > 0)
			{
				Window objWindow = m_PendingLoads.Dequeue();
				if (!m_Windows.Contains(objWindow)) continue;
				result += Call(objWindow.Applet.InitialLoad);
				objWindow.FillBound();
			}
			return result;
		}

		/// <summary>
		/// Closes an applet's window and hands the values to its opener's callback.
		/// </summary>
		public Result CloseWindow(VisualApplet p_objApplet, object[] p_arrValues)
		{
			Window objWindow = p_objApplet.Window;
			m_Windows.Remove(objWindow);
			p_objApplet.CleanUpStateSettings();
			Returned = p_arrValues;
			ReturnedFrom = objWindow == null ? p_objApplet.GetType().Name : objWindow.Title;
			Result result = Result.Success;
			if (p_objApplet.m_Callback != null)
			{
				p_objApplet.m_Opener.VContext = p_objApplet.m_OpenerContext;
				result += Call(() => p_objApplet.m_Callback(p_arrValues));
				Refresh(p_objApplet.m_Opener);
			}
			return result;
		}

		/// <summary>
		/// Shows the components' values again after an event; the to-do page also updates its list
		/// once nothing the event opened is waiting.
		/// </summary>
		private void Refresh(VisualApplet p_objApplet)
		{
			if (p_objApplet.Window == null || !m_Windows.Contains(p_objApplet.Window)) return;
			p_objApplet.Window.FillBound();
			if (p_objApplet is IToDoList && Top == p_objApplet.Window && Box == null)
			{
				UpdateToDoList(p_objApplet);
			}
		}

		/// <summary>
		/// The to-do page hands its list only the grid's state: the list does not see the page's grid.
		/// </summary>
		private Result UpdateToDoList(VisualApplet p_objApplet)
		{
			Window objWindow = p_objApplet.m_Window;
			Grid objGrid = objWindow.FindFirst<Grid>();
			p_objApplet.m_Window = null;
			Result result = Call(() => ((IToDoList)p_objApplet).UpdateToDoListGrid(Window.DecoratedName(objGrid), objGrid.State, User, new StringDictionary()));
			p_objApplet.m_Window = objWindow;
			return result;
		}
		#endregion

		#region Events
		/// <summary>
		/// A control of the top window by decorated name or plain ID, else by a part of its decorated name.
		/// </summary>
		private Control FindInTop(string p_sName)
		{
			return Top == null ? null : (Top.Resolve(p_sName, false) ?? Top.Resolve(p_sName, true));
		}

		/// <summary>
		/// Raises the event of a control in the top window: its click, change or popup method.
		/// </summary>
		public Result Click(string p_sName)
		{
			Window objWindow = Top;
			Control objControl = FindInTop(p_sName)
				?? (objWindow == null ? null : objWindow.Controls.OfType<Grid>().SelectMany(g => g.Columns).FirstOrDefault(c => c.ID == p_sName));
			if (EventOf(objControl, "HostAction") == "Close")
			{
				return Close();
			}
			string sMethod = EventOf(objControl, "OnClick", "OnChange", "OnPopup");
			if (sMethod == null)
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, "No event on " + p_sName));
			}
			if (!objControl.Visible || !((WebControl)objControl).Enabled)
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, p_sName + " is hidden or disabled"));
			}
			return Remember(RaiseFrom(objWindow, objControl, sMethod));
		}

		/// <summary>
		/// Sets a control's value as the user types it, and raises its change method if it has one;
		/// a disabled or hidden control takes nothing, and a drop-down only one of its options.
		/// </summary>
		public Result SetValue(string p_sName, string p_sText)
		{
			Window objWindow = Top;
			BoundControl objBound = FindInTop(p_sName) as BoundControl;
			if (objBound == null || !objBound.Enabled || !objBound.Visible)
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, "No enabled value control " + p_sName));
			}
			DropDownBox objDropDown = objBound as DropDownBox;
			if (objDropDown != null && !objDropDown.Items.Any(i => i.Value == p_sText))
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, p_sName + " has no option " + p_sText));
			}
			objBound.SetText(p_sText);
			if (objBound is Welririx.UI.Web.Controls.RadioButton && objBound.Value.Equals(true)) objWindow.UncheckGroup((Welririx.UI.Web.Controls.RadioButton)objBound);
			string sMethod = EventOf(objBound, "OnChange");
			return Remember(sMethod == null ? Result.Success : RaiseFrom(objWindow, objBound, sMethod));
		}

		/// <summary>
		/// Selects or unselects rows of a grid in the top window by key.
		/// </summary>
		public Result Select(string p_sGrid, bool p_bSelected, params string[] p_arrKeys)
		{
			Grid objGrid = FindInTop(p_sGrid) as Grid;
			if (objGrid == null) return Remember(new Result(this, 1, ResultSeverity.Failure, "No grid " + p_sGrid));
			Result result = Result.Success;
			foreach (string sKey in p_arrKeys)
			{
				result += objGrid.State.SelectRowByKey(sKey, p_bSelected);
			}
			return Remember(result);
		}

		/// <summary>
		/// Adds, edits or deletes a row of an editable grid and raises the grid's add, edit or delete method.
		/// Values name columns by ID and are typed by the column's format.
		/// </summary>
		public Result ChangeRow(string p_sGrid, string p_sChange, string p_sKey, IDictionary<string, string> p_dicValues)
		{
			Grid objGrid = FindInTop(p_sGrid) as Grid;
			if (objGrid == null) return Remember(new Result(this, 1, ResultSeverity.Failure, "No grid " + p_sGrid));
			if (!objGrid.Visible || !objGrid.Enabled || !(p_sChange == "add" ? objGrid.CanAdd : p_sChange == "edit" ? objGrid.CanEdit : objGrid.CanDelete))
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, p_sGrid + " takes no " + p_sChange));
			}
			GridState objState = objGrid.State;
			GridState.GridRow objRow = objState.EditorRow ?? (p_sKey == null ? objState.NewRow() : RowByKey(objState, p_sKey));
			if (objRow == null) return Remember(new Result(this, 1, ResultSeverity.Failure, "No row " + p_sKey));
			foreach (KeyValuePair<string, string> objValue in p_dicValues)
			{
				GridColumn objColumn = objGrid.Columns[objValue.Key];
				objRow.Set(objValue.Key, EditBox.ToValue(objValue.Value, objColumn == null ? EditBox.TextFormats.General : objColumn.Format));
			}
			objState.EditorRow = null;
			string sEvent = p_sChange == "add" ? "OnAdd" : p_sChange == "edit" ? "OnEdit" : "OnDelete";
			if (p_sChange == "add") objState.MarkAdded(objRow);
			else if (p_sChange == "edit") objState.MarkUpdated(objRow);
			else objState.MarkDeleted(p_sKey);
			string sMethod = EventOf(objGrid, sEvent);
			return Remember(sMethod == null ? new Result(this, 1, ResultSeverity.Failure, "The grid has no " + sEvent) : RaiseFrom(Top, objGrid, sMethod));
		}

		/// <summary>
		/// Starts editing a row (or a new one when the key is null) and raises a column's popup method
		/// from the grid, which may fill the row being edited.
		/// </summary>
		public Result CellPopup(string p_sGrid, string p_sKey, string p_sColumn)
		{
			Grid objGrid = FindInTop(p_sGrid) as Grid;
			GridColumn objColumn = objGrid == null ? null : objGrid.Columns[p_sColumn];
			string sMethod = EventOf(objColumn, "OnPopup");
			if (sMethod == null) return Remember(new Result(this, 1, ResultSeverity.Failure, "No popup on " + p_sColumn));
			objGrid.State.EditorRow = p_sKey == null ? objGrid.State.NewRow() : RowByKey(objGrid.State, p_sKey);
			return Remember(RaiseFrom(Top, objGrid, sMethod));
		}

		private static GridState.GridRow RowByKey(GridState p_objState, string p_sKey)
		{
			System.Data.DataRow objRow = p_objState.FindRow(p_sKey);
			return objRow == null ? null : p_objState.RowOf(objRow);
		}

		private static string EventOf(Control p_objControl, params string[] p_arrEvents)
		{
			WebControl objWeb = p_objControl as WebControl;
			if (objWeb == null) return null;
			return p_arrEvents.Select(e => objWeb.Attributes[e]).FirstOrDefault(m => !String.IsNullOrEmpty(m));
		}

		/// <summary>
		/// Raises an applet method for a control: sets the event context, writes the bound values into the
		/// components, calls the method, then writes the components back into the controls.
		/// </summary>
		private Result RaiseFrom(Window p_objWindow, Control p_objControl, string p_sMethod, params object[] p_arrArgs)
		{
			VisualApplet objApplet = p_objWindow.OwnerOf(p_objControl);
			objApplet.VContext = new VisualContext
			{
				SourceID = Window.DecoratedName(p_objControl),
				CurrentUser = User,
				ControlValues = p_objWindow.Values(),
				Page = p_objWindow.Page
			};
			p_objWindow.ValidationMessages.Clear();
			p_objWindow.StoreBound();
			Result result = Invoke(objApplet, p_sMethod, p_arrArgs, false);
			Refresh(p_objWindow.Applet);
			return result;
		}

		/// <summary>
		/// Calls a named applet method, as CallEventProc does.
		/// </summary>
		public Result Raise(VisualApplet p_objApplet, string p_sMethod, object[] p_arrArgs)
		{
			return Invoke(p_objApplet, p_sMethod, p_arrArgs, false);
		}

		/// <summary>
		/// Calls the method of that name whose parameters take the arguments; for InitView, trailing
		/// null and bool arguments are dropped until an overload takes the rest.
		/// </summary>
		private Result Invoke(object p_objTarget, string p_sMethod, object[] p_arrArgs, bool p_bDropTrailing)
		{
			List<object> lstArgs = new List<object>(p_arrArgs ?? new object[0]);
			while (true)
			{
				MethodInfo objMethod = BestMethod(p_objTarget.GetType(), p_sMethod, lstArgs, p_bDropTrailing);
				if (objMethod != null)
				{
					ParameterInfo[] arrParameters = objMethod.GetParameters();
					object[] arrCall = arrParameters.Length == 1 && arrParameters[0].ParameterType == typeof(object[]) && !(lstArgs.Count == 1 && lstArgs[0] is object[])
						? new object[] { lstArgs.ToArray() } : lstArgs.ToArray();
					return Call(() => (Result)objMethod.Invoke(p_objTarget, arrCall));
				}
				if (!p_bDropTrailing || lstArgs.Count == 0 || (lstArgs[lstArgs.Count - 1] != null && !(lstArgs[lstArgs.Count - 1] is bool)))
				{
					return new Result(this, 1, ResultSeverity.Error, "No method " + p_sMethod + " for these arguments on " + p_objTarget.GetType().Name);
				}
				lstArgs.RemoveAt(lstArgs.Count - 1);
			}
		}

		/// <summary>
		/// The public method of that name that takes the arguments best; for InitView, methods that the
		/// framework's abstract base classes declare and the applet does not override are left out.
		/// </summary>
		private static MethodInfo BestMethod(Type p_objType, string p_sMethod, List<object> p_lstArgs, bool p_bOwnOnly)
		{
			MethodInfo objBest = null;
			int iBest = 0;
			foreach (MethodInfo objMethod in p_objType.GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == p_sMethod))
			{
				if (p_bOwnOnly && objMethod.DeclaringType.IsAbstract && objMethod.DeclaringType.Assembly == typeof(Host).Assembly) continue;
				ParameterInfo[] arrParameters = objMethod.GetParameters();
				int iScore = 1;
				if (arrParameters.Length == 1 && arrParameters[0].ParameterType == typeof(object[]))
				{
					iScore = 1;
				}
				else if (arrParameters.Length != p_lstArgs.Count)
				{
					iScore = 0;
				}
				for (int i = 0; i < arrParameters.Length && iScore > 0 && arrParameters.Length == p_lstArgs.Count && arrParameters[i].ParameterType != typeof(object[]); i++)
				{
					Type objParameterType = arrParameters[i].ParameterType;
					object objArg = p_lstArgs[i];
					if (objArg == null) iScore = objParameterType.IsValueType ? 0 : iScore + 1;
					else if (objParameterType == objArg.GetType()) iScore += 3;
					else if (objParameterType.IsInstanceOfType(objArg)) iScore += 1;
					else iScore = 0;
				}
				if (iScore > iBest) { objBest = objMethod; iBest = iScore; }
			}
			return objBest;
		}

		/// <summary>
		/// Runs applet code; an exception it throws becomes a critical result, as the server reports it.
		/// </summary>
		private Result Call(Func<Result> p_objCall)
		{
			try
			{
				return p_objCall() ?? Result.Success;
			}
			catch (Exception objException)
			{
				Exception objInner = objException is TargetInvocationException && objException.InnerException != null ? objException.InnerException : objException;
				return new Result(this, 1, ResultSeverity.Critical, objInner.GetType().Name + ": " + objInner.Message + objInner.StackTrace, objInner);
			}
		}

		/// <summary>
		/// Ends a request: loads the windows it opened and keeps its result.
		/// </summary>
		private Result Remember(Result p_objResult)
		{
			LastResult = p_objResult + LoadPending();
			return LastResult;
		}
		#endregion

		#region Message boxes
		public Result ShowMessageBox(VisualApplet p_objApplet, string p_sText, string p_sTitle, CmdShowMessageBox.MessageBoxType? p_eType, EventDelegate p_objCallback, CmdShowMessageBox.MessageBoxButton? p_eDefault)
		{
			string[] arrButtons = p_eType == null ? new[] { "Yes", "No" }
				: p_eType == CmdShowMessageBox.MessageBoxType.YesNoCancel ? new[] { "Yes", "No", "Cancel" } : new[] { "OK" };
			string sDefault = p_eDefault == CmdShowMessageBox.MessageBoxButton.No ? "No"
				: p_eDefault == CmdShowMessageBox.MessageBoxButton.Cancel ? "Cancel" : arrButtons[0];
			Box = new MessageBox { Text = p_sText, Title = p_sTitle, Buttons = arrButtons, DefaultButton = sDefault, Callback = p_objCallback, Applet = p_objApplet, Context = p_objApplet.VContext };
			return Result.Success;
		}

		/// <summary>
		/// Answers the open message box with one of its buttons.
		/// </summary>
		public Result Answer(string p_sButton)
		{
			MessageBox objBox = Box;
			string sButton = objBox == null ? null : objBox.Buttons.FirstOrDefault(b => b.Equals(p_sButton, StringComparison.OrdinalIgnoreCase));
			if (sButton == null)
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, "No message box with a " + p_sButton + " button"));
			}
			Box = null;
			foreach (Window objWindow in m_Windows) objWindow.ValidationMessages.Clear();
			Result result = Result.Success;
			if (objBox.Callback != null)
			{
				objBox.Applet.VContext = objBox.Context;
				result += Call(() => objBox.Callback(sButton));
				Refresh(objBox.Applet);
			}
			return Remember(result);
		}

		/// <summary>
		/// Closes the top window as its close box does, returning nothing.
		/// </summary>
		public Result Close()
		{
			if (Top == null) return Remember(new Result(this, 1, ResultSeverity.Failure, "No window is open"));
			return Remember(CloseWindow(Top.Applet, new object[0]));
		}
		#endregion

		#region Host pages
		/// <summary>
		/// Plays the to-do list page: a grid in the container "todogrid" that the list fills, and the
		/// action control "todoaction" whose commands run on the selected rows.
		/// </summary>
		public Result OpenToDoList(string p_sMoniker)
		{
			VisualApplet objApplet = CreateApplet(p_sMoniker);
			IToDoList objList = (IToDoList)objApplet;
			Result result = Start(objApplet, new object[0]);
			Window objWindow = new Window(objApplet, "To-do list", false);
			objWindow.LoadHostPage();
			UserControlContainer objContainer = new UserControlContainer();
			objContainer.ID = "todogrid";
			Grid objGrid = new Grid();
			objContainer.Controls.Add(objGrid);
			Welririx.UI.Web.Controls.Button objAction = new Welririx.UI.Web.Controls.Button();
			objAction.ID = "todoaction";
			objAction.Text = "Actions";
			objWindow.Page.Controls.Add(objAction);
			objWindow.Page.Controls.Add(objContainer);
			objApplet.m_Window = objWindow;
			m_Windows.Add(objWindow);
			result += objList.InitializeToDoListGrid(objGrid, User, new StringDictionary());
			result += objApplet.InitialLoad();
			result += UpdateToDoList(objApplet);
			ToDoCommands = new MenuCommandCollection();
			result += objList.PopulateToDoListActionCommands(ToDoCommands);
			return Remember(result);
		}

		/// <summary>
		/// Runs a to-do action (by its text or method name) on the selected rows of the open to-do list.
		/// </summary>
		public Result ToDoAction(string p_sCommand)
		{
			Window objWindow = m_Windows.LastOrDefault(w => w.Applet is IToDoList);
			MenuCommand objCommand = ToDoCommands == null ? null : ToDoCommands.FirstOrDefault(c => c.Handler == p_sCommand || c.Text.Equals(p_sCommand, StringComparison.OrdinalIgnoreCase));
			if (objWindow == null || objCommand == null)
			{
				return Remember(new Result(this, 1, ResultSeverity.Failure, "No to-do action " + p_sCommand));
			}
			Grid objGrid = objWindow.FindFirst<Grid>();
			return Remember(RaiseFrom(objWindow, objWindow.FindControl("todoaction"), objCommand.Handler, Window.DecoratedName(objGrid)));
		}

		/// <summary>
		/// Plays the scheduled-task page: hands the stored configuration to the task's applet and opens
		/// its view.
		/// </summary>
		public Result OpenTask(string p_sMoniker, string p_sConfig)
		{
			VisualApplet objApplet = CreateApplet(p_sMoniker);
			ICalendarBasedTaskApplet objTask = (ICalendarBasedTaskApplet)objApplet;
			Result result = objApplet.SetDefaultValues();
			result += Call(() => { objTask.TaskConfig = p_sConfig ?? ""; return Result.Success; });
			result += Call(() => objTask.InitViewEx(1, p_sMoniker, p_sConfig ?? ""));
			return Remember(result);
		}

		/// <summary>
		/// Asks the open scheduled task for its condition, as the page does on save; gives its configuration XML.
		/// </summary>
		public Result TaskCondition(out string p_sConfig)
		{
			p_sConfig = null;
			Window objWindow = m_Windows.LastOrDefault(w => w.Applet is ICalendarBasedTaskApplet);
			if (objWindow == null) return Remember(new Result(this, 1, ResultSeverity.Failure, "No scheduled task is open"));
			ICalendarBasedTaskApplet objTask = (ICalendarBasedTaskApplet)objWindow.Applet;
			objWindow.Applet.VContext = new VisualContext { CurrentUser = User, ControlValues = objWindow.Values(), Page = objWindow.Page };
			Result result = Call(objTask.OnValidate);
			object objCondition = null;
			result += Call(() => objTask.GetCondition(1, out objCondition));
			string sConfig = null;
			if (result.IsSuccess) result += Call(() => { sConfig = objTask.TaskConfig; return Result.Success; });
			p_sConfig = sConfig;
			return Remember(result);
		}
		#endregion
	}
}
