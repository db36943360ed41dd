/*
 * Holds shared static helpers: a session key name, a check that text boxes contain 32-bit
 * integers, and a generator of random strings whose character set is picked by iType.
 */
using System;

namespace PelbeLix
{
	/// <summary>
	/// Summary description for Utility.
	/// </summary>
	public class Utility
	{
		public Utility()
		{
		}

		/// <summary>
		/// This is a static field, not readonly, so any code can reassign it.
		/// </summary>
		public static string UserObjectHashSessionName = "UserObjectHash";

		// True when every box holds a whole number that Convert.ToInt32 takes.
		public static bool HoldNumbers(params System.Web.UI.WebControls.TextBox[] boxes)
		{
			int number;
			// With no boxes passed, the loop never runs and the method returns true.
			foreach (System.Web.UI.WebControls.TextBox box in boxes)
				if (!Int32.TryParse(box.Text, out number))
					return false;
			return true;
		}

		public static string RandomString(int iLength, int iType)
		{
			string re = "";
			string single = "";
			byte newByte;
			// Seeding from a new Guid's hash gives each call its own sequence, even when calls
			// come close together.
			Random rnd = new Random(Guid.NewGuid().GetHashCode());

			for(int i=0; i<iLength; i++)
			{
				switch (iType)
				{
					// Type 1 maps 1..121 onto digits and letters. For example, 10 becomes 58,
					// which falls in the gap, so it becomes 65 ('A').
					case 1:
					{
						newByte = (byte)rnd.Next(1, 122);
						if (newByte < (byte)48)
							newByte += (byte)48;

						if ((newByte > (byte)57) && (newByte < (byte)65))
							newByte+=(byte)7;

						if ((newByte > (byte)90) && (newByte < (byte)97))
							newByte+=(byte)6;

						re += (char)newByte;

						break;
					}
					// Type 2 gives letters only. For example, 30 becomes 95, which then becomes
					// 101 ('e').
					case 2:
					{
						newByte = (byte)rnd.Next(1, 122);
						if (newByte < (byte)65)
							newByte = (byte)(65 + newByte%56);

						if ((newByte > (byte)90) && (newByte < (byte)97))
							newByte+=(byte)6;

						re += (char)newByte;

						break;
					}
					case 3:
					{
						single = Convert.ToString(rnd.Next(10));
						re += single;
						break;
					}
					// Any other type gives character codes 0..254.
					default:
					{
						re += (char)(rnd.Next(255));
						break;
					}
				}
			}
			return re;
		}
	}
}
