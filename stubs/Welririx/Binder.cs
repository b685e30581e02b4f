// Stand-in for the Welririx binding layer: reads and writes component properties by a bind path
// such as "PaymentArrangement.Account.AccountKey".
using System;
using System.Globalization;
using System.Reflection;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web
{
	public static class Binder
	{
		/// <summary>
		/// The value at a property path of an object; with p_bSkipOwner the first segment may name the
		/// object itself ("PaymentArrangement.ArrangementStatus" on an arrangement).
		/// </summary>
		public static object GetPath(object p_objOwner, string p_sPath, bool p_bSkipOwner)
		{
			if (p_objOwner == null || String.IsNullOrEmpty(p_sPath)) return null;
			string[] arrSegments = p_sPath.Split('.');
			int iStart = (p_bSkipOwner && arrSegments.Length > 1 && PropertyOf(p_objOwner, arrSegments[0]) == null) ? 1 : 0;
			object objValue = p_objOwner;
			for (int i = iStart; i < arrSegments.Length && objValue != null; i++)
			{
				PropertyInfo objProperty = PropertyOf(objValue, arrSegments[i]);
				if (objProperty == null) return null;
				objValue = objProperty.GetValue(objValue, null);
			}
			return objValue;
		}

		private static PropertyInfo PropertyOf(object p_objOwner, string p_sName)
		{
			return p_objOwner.GetType().GetProperty(p_sName, BindingFlags.Instance | BindingFlags.Public);
		}

		/// <summary>
		/// The object that holds a bound property: the first segment names a component in the applet's
		/// component list, the segments between lead to the owner; null when there is none.
		/// </summary>
		private static object BoundOwner(VisualApplet p_objApplet, string p_sBind)
		{
			int iDot = p_sBind == null ? -1 : p_sBind.IndexOf('.');
			object objComponent = iDot < 0 ? null : p_objApplet.CompList.GetByID(p_sBind.Substring(0, iDot));
			string sParent = iDot < 0 ? "" : ParentPath(p_sBind.Substring(iDot + 1));
			return sParent == "" ? objComponent : GetPath(objComponent, sParent, false);
		}

		/// <summary>
		/// Reads a bound value.
		/// </summary>
		public static bool TryGetBound(VisualApplet p_objApplet, string p_sBind, out object p_objValue)
		{
			p_objValue = null;
			object objOwner = BoundOwner(p_objApplet, p_sBind);
			PropertyInfo objProperty = objOwner == null ? null : PropertyOf(objOwner, LastSegment(p_sBind));
			if (objProperty == null) return false;
			p_objValue = objProperty.GetValue(objOwner, null);
			return true;
		}

		/// <summary>
		/// Writes a bound value into a component property, converting it to the property's type.
		/// </summary>
		public static Result SetBound(VisualApplet p_objApplet, string p_sBind, object p_objValue)
		{
			object objOwner = BoundOwner(p_objApplet, p_sBind);
			PropertyInfo objProperty = objOwner == null ? null : PropertyOf(objOwner, LastSegment(p_sBind));
			if (objProperty == null || !objProperty.CanWrite)
			{
				return new Result(p_objApplet, 1, ResultSeverity.Failure, "Cannot bind " + p_sBind);
			}
			objProperty.SetValue(objOwner, ConvertTo(p_objValue, objProperty.PropertyType), null);
			return Result.Success;
		}

		private static string ParentPath(string p_sPath)
		{
			int iDot = p_sPath.LastIndexOf('.');
			return iDot < 0 ? "" : p_sPath.Substring(0, iDot);
		}

		private static string LastSegment(string p_sPath)
		{
			return p_sPath.Substring(p_sPath.LastIndexOf('.') + 1);
		}

		/// <summary>
		/// Converts a control or markup value to a property type; empty values give the type's default.
		/// </summary>
		public static object ConvertTo(object p_objValue, Type p_objType)
		{
			if (p_objValue != null && p_objType.IsInstanceOfType(p_objValue)) return p_objValue;
			string sText = Converter.CastToString(p_objValue);
			if (p_objType == typeof(string)) return sText;
			if (p_objType == typeof(DateTime))
			{
				DateTime dtValue;
				return DateTime.TryParse(sText, CultureInfo.CurrentCulture, DateTimeStyles.None, out dtValue) ? dtValue : DateTime.MinValue;
			}
			if (p_objType.IsEnum) return sText.Length == 0 ? Enum.ToObject(p_objType, 0) : Enum.Parse(p_objType, sText, true);
			if (p_objType == typeof(bool)) return sText.Equals("true", StringComparison.OrdinalIgnoreCase) || sText == "1";
			if (p_objType == typeof(int)) return Converter.CastToInt(p_objValue);
			if (p_objType == typeof(long)) return Converter.CastToLong(p_objValue);
			if (p_objType == typeof(decimal)) return Converter.ConvertToDecimal(p_objValue);
			if (p_objType == typeof(double)) return Converter.CastToDouble(p_objValue);
			if (p_objType == typeof(Unit)) return Unit.Parse(sText, CultureInfo.InvariantCulture);
			return p_objValue;
		}
	}
}
