/*
 * Maps enum values to and from the text of their DescriptionAttribute by reflecting over the
 * fields of T.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Helper
{
	public class EnumUtils<T>
	{
		/// <summary>
		/// Looks up the field named by the value's ToString. It returns defDesc when there is no
		/// such field, as with a combined flags value, or when the field has no attribute.
		/// </summary>
		public static string GetDescription(T enumValue, string defDesc)
		{
			var field = enumValue.GetType().GetField(enumValue.ToString());

			if (null != field)
			{
				var attrs = field.GetCustomAttributes(typeof(DescriptionAttribute), true);
				if (attrs != null && attrs.Length > 0)
					return ((DescriptionAttribute)attrs[0]).Description;
			}

			return defDesc;
		}

		public static string GetDescription(T enumValue)
		{
			return GetDescription(enumValue, string.Empty);
		}

		/// <summary>
		/// Returns the first field whose description equals the text exactly; with no match it
		/// returns default(T), the zero value for an enum.
		/// </summary>
		public static T FromDescription(string description)
		{
			foreach (var info in typeof(T).GetFields())
			{
				var attrs = info.GetCustomAttributes(typeof(DescriptionAttribute), true);
				if (attrs != null && attrs.Length > 0)
				{
					foreach (DescriptionAttribute attr in attrs)
					{
						if (attr.Description.Equals(description))
							return (T)info.GetValue(null);
					}
				}
			}

			return default(T);
		}
	}
}
