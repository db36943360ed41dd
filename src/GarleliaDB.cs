/*
 * An empty class with only a do-nothing parameterless constructor.
 */
namespace PelbeLix
{
	public class GarleliaDB
	{
		public GarleliaDB()
		{
		}
	}
}
