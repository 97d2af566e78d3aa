/*
 * Converts between non-negative longs and strings in base 31, using the 31-character table conv32
 * as digits with the most significant digit first.
 */
namespace Helper
{
	public static class Convert32
	{
		private static string conv32 = "23456789ABCDEFGHJKLMNPQRSTUVWYZ";
		private static long xb = 31;

		/// <summary>
		/// Reads digits from the right and multiplies the place value by 31 at each step; a
		/// character missing from the table adds nothing but still takes a place. Example: "32"
		/// gives 0 + 1 × 31 = 31.
		/// </summary>
		public static long convertFrom32(string number)
		{
			long x3; // Berechnungs-Wert
			long ret = 0;
			long potenz = 1;

			for (int i = number.Length - 1; i >= 0; i--)
			{
				char c = number[i];
				for (x3 = 0; x3 < conv32.Length; x3++)
				{
					if (c == conv32[(int)x3])
					{
						break;
					}
				}
				if (x3 < conv32.Length)
				{
					ret += potenz * x3;
				}
				potenz *= xb;
			}
			return ret;
		}

		/// <summary>
		/// Zero yields an empty string; 31 yields "32".
		/// </summary>
		public static string convertInto32(long x0)
		{
			long x3;          //Berechnungs-Wert

			string hex = "";

			while (x0 != 0)
			{
				x3 = x0 / xb;
				x3 *= xb;
				int x1 = (int)(x0 - x3);

				if (0 == hex.Length)
				{
					hex = conv32.Substring(x1, 1);
				}
				else
					hex = hex.Insert(0, conv32.Substring(x1, 1));

				x0 /= xb;
			}
			return (hex);
		}
	}
}
