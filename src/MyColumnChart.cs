/*
 * Column chart that shows data labels only on columns whose value is above zero.
 */
using System.Drawing;

namespace PelbeLix
{
	using WebChart;

	public class MyColumnChart : ColumnChart 
	{
		public MyColumnChart(ChartPointCollection data) : base(data)
		{}
		public MyColumnChart()
		{}
		public MyColumnChart(ChartPointCollection data, Color color) : base(data,color)
		{}

		protected override string GetDataLabelText(ChartPoint point)
		{
			// Points at or below zero get a single space as their label.
			string result=" ";
			if (point.YValue>0)
			{
				result=base.GetDataLabelText(point);
			}
			return result;
		}
	}
}
