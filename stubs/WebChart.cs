// Stands in for WebChart (a web control drawing charts as images): the chart is rendered as a
// plain HTML table of its title, axis title, legends and data labels instead of a picture.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WebChart
{
	public class ChartPoint
	{
		public ChartPoint(string xValue, float yValue)
		{
			XValue = xValue;
			YValue = yValue;
		}

		public string XValue { get; set; }
		public float YValue { get; set; }
	}

	public class ChartPointCollection : Collection<ChartPoint>
	{
	}

	public class ChartText
	{
		public string Text { get; set; }
	}

	public class ChartDataLabels
	{
		public string NumberFormat { get; set; }
		public bool Visible { get; set; }
		public Font Font { get; set; }
	}

	public class ChartFill
	{
		public Color Color { get; set; }
	}

	public abstract class Chart
	{
		protected Chart() : this(new ChartPointCollection())
		{
		}

		protected Chart(ChartPointCollection data)
		{
			Data = data;
			DataLabels = new ChartDataLabels();
			Fill = new ChartFill();
		}

		protected Chart(ChartPointCollection data, Color color) : this(data)
		{
			Fill.Color = color;
		}

		public ChartPointCollection Data { get; set; }
		public ChartDataLabels DataLabels { get; private set; }
		public ChartFill Fill { get; private set; }
		public bool ShowLegend { get; set; }
		public bool ShowLineMarkers { get; set; }
		public string Legend { get; set; }

		protected virtual string GetDataLabelText(ChartPoint point)
		{
			return point.YValue.ToString(DataLabels.NumberFormat, CultureInfo.CurrentCulture);
		}

		internal string DataLabelText(ChartPoint point)
		{
			return DataLabels.Visible ? GetDataLabelText(point) : "";
		}
	}

	public class ColumnChart : Chart
	{
		public ColumnChart()
		{
		}

		public ColumnChart(ChartPointCollection data) : base(data)
		{
		}

		public ColumnChart(ChartPointCollection data, Color color) : base(data, color)
		{
		}

		public int MaxColumnWidth { get; set; }
	}

	public class ChartCollection : Collection<Chart>
	{
	}

	public class ChartControl : WebControl
	{
		private string html = "";

		public ChartControl() : base(HtmlTextWriterTag.Div)
		{
			Charts = new ChartCollection();
			XTitle = new ChartText();
			ChartTitle = new ChartText();
		}

		public ChartCollection Charts { get; private set; }
		public ChartText XTitle { get; private set; }
		public ChartText ChartTitle { get; private set; }
		public bool ShowTitlesOnBackground { get; set; }
		public string YValuesFormat { get; set; }

		// Builds the table from the charts as they are now; the control renders the last one built.
		public void RedrawChart()
		{
			StringBuilder sb = new StringBuilder("<table>");
			sb.Append("<caption>").Append(HttpUtility.HtmlEncode(ChartTitle.Text)).Append("</caption>");
			sb.Append("<tr><th>").Append(HttpUtility.HtmlEncode(XTitle.Text)).Append("</th>");
			foreach (Chart chart in Charts)
			{
				sb.Append("<th style=\"background-color:").Append(ColorTranslator.ToHtml(chart.Fill.Color)).Append("\">");
				sb.Append(chart.ShowLegend ? HttpUtility.HtmlEncode(chart.Legend) : "").Append("</th>");
			}
			sb.Append("</tr>");
			int points = Charts.Count == 0 ? 0 : Charts.Max(c => c.Data.Count);
			for (int i = 0; i < points; i++)
			{
				sb.Append("<tr><td>").Append(HttpUtility.HtmlEncode(Charts.First(c => i < c.Data.Count).Data[i].XValue)).Append("</td>");
				foreach (Chart chart in Charts)
					sb.Append("<td>").Append(i < chart.Data.Count ? HttpUtility.HtmlEncode(chart.DataLabelText(chart.Data[i])) : "").Append("</td>");
				sb.Append("</tr>");
			}
			if (points > 0 && YValuesFormat != null)
			{
				float max = Charts.SelectMany(c => c.Data).Max(p => p.YValue);
				sb.Append("<tr><th>Y</th><th colspan=\"").Append(Charts.Count).Append("\">");
				sb.Append(HttpUtility.HtmlEncode(string.Format(CultureInfo.CurrentCulture, YValuesFormat, max))).Append("</th></tr>");
			}
			html = sb.Append("</table>").ToString();
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(html);
		}
	}
}
