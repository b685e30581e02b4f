// Stand-in for the Welririx platform's core framework (results, converters, null defaults,
// the server application, access control, query criteria). Written from its callers in src.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Welririx.Core.AccessControl;

namespace Welririx.Core
{
	/// <summary>
	/// How bad a result entry is; Warning and below still count as success.
	/// </summary>
	public enum ResultSeverity
	{
		Success = 0,
		Information = 1,
		Warning = 2,
		Failure = 3,
		Error = 4,
		Critical = 5
	}

	/// <summary>
	/// The outcome of an operation: adds up the severity and messages of its entries.
	/// </summary>
	public class Result
	{
		#region Members
		private ResultSeverity m_Severity = ResultSeverity.Success;
		private bool m_NoDataFound = false;
		private readonly List<string> m_Messages = new List<string>();
		private long m_Code = 0;
		#endregion

		#region Constructors
		private Result()
		{
		}

		public Result(object p_objSource, long p_lCode, ResultSeverity p_eSeverity, string p_sMessage)
			: this(p_objSource, p_lCode, p_eSeverity, p_sMessage, null)
		{
		}

		public Result(object p_objSource, long p_lCode, ResultSeverity p_eSeverity, string p_sMessage, Exception p_objException)
		{
			m_Severity = p_eSeverity;
			m_Code = p_lCode;
			string sSource = p_objSource == null ? "" : p_objSource.GetType().Name + ": ";
			m_Messages.Add(sSource + p_sMessage + (p_objException == null ? "" : " (" + p_objException.Message + ")"));
		}
		#endregion

		#region Properties
		/// <summary>
		/// A new successful result; each call gives a fresh instance.
		/// </summary>
		public static Result Success
		{
			get { return new Result(); }
		}

		/// <summary>
		/// A successful load that found no record.
		/// </summary>
		public static Result NoDataFound(object p_objSource, string p_sMessage)
		{
			Result result = new Result(p_objSource, 0, ResultSeverity.Information, p_sMessage);
			result.m_NoDataFound = true;
			return result;
		}

		public bool IsSuccess
		{
			get { return m_Severity < ResultSeverity.Failure; }
		}

		public bool IsNoDataFound
		{
			get { return m_NoDataFound; }
		}

		public ResultSeverity Severity
		{
			get { return m_Severity; }
		}

		public long Code
		{
			get { return m_Code; }
		}

		public string Message
		{
			get { return String.Join("; ", m_Messages.ToArray()); }
		}
		#endregion

		public static Result operator +(Result p_objLeft, Result p_objRight)
		{
			Result result = new Result();
			foreach (Result part in new Result[] { p_objLeft, p_objRight })
			{
				if (part == null) continue;
				if (part.m_Severity > result.m_Severity)
				{
					result.m_Severity = part.m_Severity;
					result.m_Code = part.m_Code;
				}
				result.m_NoDataFound |= part.m_NoDataFound;
				result.m_Messages.AddRange(part.m_Messages);
			}
			return result;
		}

		public override string ToString()
		{
			return m_Severity + (m_Messages.Count > 0 ? ": " + Message : "");
		}
	}

	/// <summary>
	/// Loose conversions of boxed values; empty and null values give the type's default.
	/// </summary>
	public static class Converter
	{
		private static bool IsEmpty(object p_objValue)
		{
			return p_objValue == null || p_objValue is DBNull || (p_objValue is string && ((string)p_objValue).Trim().Length == 0);
		}

		public static string CastToString(object p_objValue)
		{
			if (p_objValue == null || p_objValue is DBNull) return "";
			return Convert.ToString(p_objValue, CultureInfo.CurrentCulture);
		}

		public static int CastToInt(object p_objValue)
		{
			return (int)CastToDecimalOrZero(p_objValue);
		}

		public static long CastToLong(object p_objValue)
		{
			return (long)CastToDecimalOrZero(p_objValue);
		}

		public static double CastToDouble(object p_objValue)
		{
			return (double)CastToDecimalOrZero(p_objValue);
		}

		public static decimal ConvertToDecimal(object p_objValue)
		{
			return CastToDecimalOrZero(p_objValue);
		}

		private static decimal CastToDecimalOrZero(object p_objValue)
		{
			if (IsEmpty(p_objValue)) return 0m;
			if (p_objValue is Enum) return Convert.ToInt64(p_objValue);
			if (p_objValue is bool) return (bool)p_objValue ? 1m : 0m;
			decimal dValue;
			if (p_objValue is string)
			{
				return Decimal.TryParse((string)p_objValue, NumberStyles.Any, CultureInfo.CurrentCulture, out dValue) ? dValue : 0m;
			}
			return Convert.ToDecimal(p_objValue, CultureInfo.CurrentCulture);
		}
	}

	/// <summary>
	/// The application server: components by moniker, today's date and the local strings.
	/// </summary>
	public static class ServerApplication
	{
		private static readonly LocalStrings m_Strings = new LocalStrings();

		public static LocalStrings Strings
		{
			get { return m_Strings; }
		}

		public static object NewComponent(string p_sMoniker, IAccessUser p_objUser)
		{
			return Welririx.UI.Web.Host.Current.NewComponent(p_sMoniker, p_objUser);
		}

		public static int GetInt(object p_objValue)
		{
			return Converter.CastToInt(p_objValue);
		}

		public static DateTime GetDateNow()
		{
			return DateTime.Now;
		}
	}

	/// <summary>
	/// The project's message texts, read from Messages.xml beside the views.
	/// </summary>
	public class LocalStrings
	{
		public Result LoadLocalString(ref string p_sText, object p_objOwner, string p_sID)
		{
			string sText = Welririx.UI.Web.Host.Current.GetMessage(p_sID);
			if (sText == null)
			{
				return new Result(p_objOwner, 1, ResultSeverity.Failure, "No text for " + p_sID);
			}
			p_sText = sText;
			return Result.Success;
		}
	}
}

namespace Welririx.Core.Business
{
	/// <summary>
	/// The values that stand for "not set".
	/// </summary>
	public static class NullDefault
	{
		public static readonly string StringDefault = "";
		public static readonly int IntDefault = 0;
		public static readonly decimal DecimalDefault = 0m;
		public static readonly double DoubleDefault = 0d;
		public static readonly bool BoolDefault = false;
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}
}

namespace Welririx.Core.Data
{
	public enum OrderByDirection
	{
		Ascending = 0,
		Descending = 1,
		Desc = 1
	}

	public enum ComparisonOperator
	{
		NotEquals,
		EndsWith
	}

	/// <summary>
	/// One search criterion: a field path compared with a value.
	/// </summary>
	public class IDOperativeByCommonID
	{
		public IDOperativeByCommonID(string p_sProductFamily, string p_sField, ComparisonOperator p_eOperator, object p_objValue)
		{
			ProductFamily = p_sProductFamily;
			Field = p_sField;
			Operator = p_eOperator;
			Value = p_objValue;
		}

		public string ProductFamily { get; private set; }
		public string Field { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }

		/// <summary>
		/// Whether a field value meets this criterion.
		/// </summary>
		public bool IsMetBy(object p_objFieldValue)
		{
			string sField = Converter.CastToString(p_objFieldValue);
			string sValue = Converter.CastToString(Value);
			if (Operator == ComparisonOperator.EndsWith)
			{
				return sField.EndsWith(sValue, StringComparison.OrdinalIgnoreCase);
			}
			return !sField.Equals(sValue, StringComparison.OrdinalIgnoreCase);
		}
	}

	public class DBOperativeCollection : List<IDOperativeByCommonID>
	{
	}
}

namespace Welririx.Core.AccessControl
{
	public interface IEmployee
	{
		string EmployeeID { get; set; }
		string Name { get; }
	}

	public interface IAccessUser
	{
		bool HasLicense(string p_sLicense);
		bool HasAccess(int p_iAccessID);
		IEmployee Employee { get; }
	}
}

namespace Welririx.Core.BatchProcessing
{
	/// <summary>
	/// The configuration page of a scheduled task, as the scheduled-task page uses it.
	/// </summary>
	public interface ICalendarBasedTaskApplet
	{
		string TaskConfig { get; set; }
		string TaskConfigPageName { get; }
		Result GetCondition(int p_iScheduleKey, out object p_objCondition);
		Result InitViewEx(object p_Key, string p_Id, string p_sConfig);
		Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int p_iTaskKey);
		Result OnValidate();
	}
}
