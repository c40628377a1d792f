/*
 * Turns a raw native integer into an enum member, or into a default when none matches.
 */
namespace JalteTor
{
	public static class EnumHelper
	{
		public static TEnum ConvertTo<TEnum>(int enumValue, TEnum defaultResult) where TEnum : struct
		{
			// Parsing the decimal text succeeds even for numbers with no member, so IsDefined does
			// the filtering. With Fov, 1 gives INVALID and 3 gives SUPERVIEW.
			TEnum result = (TEnum)System.Enum.Parse(typeof(TEnum), enumValue.ToString());
			return System.Enum.IsDefined(typeof(TEnum), result) ? result : defaultResult;
		}
	}
}
