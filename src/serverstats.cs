/*
 * Renders a sign-in-protected statistics page that charts the USERLOGS table as column charts. The
 * charts show either transfer volume or login counts, per hour, day or month. Each request first
 * rebuilds the month-length table, then checks the session and forms sign-in before binding the
 * navigation menu. A first request selects today and draws the monthly transfer chart; later
 * postbacks from the calendar or the chart-type list go through UpdateStats, which picks one of
 * six chart builders by the list's displayed text. Every builder queries with the calendar's
 * selected date, leaves missing buckets at zero in a fixed-length array, and replaces the chart's
 * series before it is redrawn.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.OleDb;
using eWorld.UI;
using Microsoft.Web.UI.WebControls;
using BMFTPRealTimeStats;
using WebChart;
using MyCustomColumn;

namespace PelbeLix
{
    /// <summary>
    /// Code-behind page whose six chart builders all write to the shared ServerChartControl, so
    /// only the last builder called in a request decides what is drawn.
    /// </summary>
    public class serverstats : System.Web.UI.Page
    {
        /// <summary>
        /// Axis labels for the yearly charts; index 0 is January, matching the month-minus-one slot
        /// the yearly builders fill from query rows.
        /// </summary>
        private string[] months = {"Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec"};
        /// <summary>
        /// Month number (1 to 12) mapped to its day count in the selected date's year, sizing the
        /// monthly arrays and loops.
        /// </summary>
        private Hashtable month_ht = new Hashtable();

        /// <summary>
        /// Picks a display unit for a kilobyte total by dividing by 1024 at most twice, and
        /// rewrites db_orig to the scaled value. The test is strictly greater than 1024, so exactly
        /// 1024 stays KB, 2048 becomes 2 MB and 3,145,728 becomes 3 GB. Callers pass the largest
        /// bar, then scale every bar themselves from the returned units, so all bars of one chart
        /// share one unit.
        /// </summary>
        private void TrimSize(ref double db_orig, ref string units)
        {
            if(db_orig>1024)
            {
                double db1 = db_orig/1024;
                // The second division happens only once the first result already exceeds 1024, so
                // GB is reached only above 1,048,576 KB.
                if(db1>1024)
                {
                    db_orig = db1/1024;
                    units = "GB";
                }
                else
                {
                    db_orig = db1;
                    units = "MB";
                }
            }
            else
            {
                // Values at or below 1024 keep their number; only the unit is set.
                units = "KB";
            }
        }

		/// <summary>
		/// Returns true only when the session flag is present and true and the forms identity is
		/// signed in. Otherwise it clears the flag, signs out and sends the browser to login.aspx.
		/// </summary>
		private bool CheckAuthentication()
		{
            // The null test comes first so the cast to bool is never tried on a missing session
            // entry.
            if(Session["Authenticated"]==null||(!(bool)Session["Authenticated"])||(!User.Identity.IsAuthenticated))
			{
                // Storing false keeps later requests on this session failing the check until
                // something sets the flag to true again.
                Session["Authenticated"] = false;
				FormsAuthentication.SignOut();
                // With a single URL argument the redirect also ends the current response.
                Response.Redirect("login.aspx");
				return false;
			}
			return true;
		}

        /// <summary>
        /// Runs on every request before the control change events of a postback, so month_ht is
        /// filled by the time UpdateStats reaches a monthly builder.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Day counts depend on the year: month 2 gets 29 for 2024 and 28 for 2023. Keys are
            // boxed ints 1 to 12, later looked up with SelectedDate.Month.
            for(int i=1;i<=12;i++)
            {
                month_ht[i] = DateTime.DaysInMonth(StatsCalendarPopup.SelectedDate.Year,i);
            }

			// The menu is bound only for a signed-in user; otherwise the method stops before any
			// chart work.
			if( CheckAuthentication() )
			{
				// The menu reads its items from menu.xml, resolved to a physical path under the
				// application.
				NavMenu.DataSource = Server.MapPath("menu.xml");
				NavMenu.DataBind();
			}
			else
			{
				return;
			}	
			

            // Only on the first request is the calendar set to today and a default chart drawn;
            // postbacks rely on the change handlers instead.
            if (!Page.IsPostBack)
            {
                StatsCalendarPopup.SelectedDate = DateTime.Now;
                MonthlyDataTransferChart();
                // Every builder call in this page is followed by RedrawChart, here and in
                // UpdateStats.
                ServerChartControl.RedrawChart();

            }
        }

        /// <summary>
        /// Charts kilobytes downloaded and uploaded for each hour of the selected day as two column
        /// series labeled 0 to 23.
        /// </summary>
        private void DailyDataTransferChart()
        {
            string units = "KB";
            // Hour slots 0 to 23 are indexed directly by the query's hour value; hours with no
            // rows stay zero, so every hour still gets a bar.
            float[] downloaded = new float[24];
            float[] uploaded = new float[24];

            for(int i=0;i<24;i++)
            {
                downloaded[i] = 0;
                uploaded[i] = 0;
            }

            string query = "";

            // Supplies both the provider flag and the connection string; the flag decides the SQL
            // dialect and how the date parameters are bound.
            CServerClass csrv = new CServerClass();

			if(csrv.IsSQLProvider)
			{
				// Matches rows on day, month and year parts separately, so the time of day in the
				// selected date does not matter; the three ? markers each take the same date.
				query = "SELECT DatePart(hh,LOGIN) AS [Hour], Sum(USERLOGS.KB_DOWNLOADED) AS kdsum, Sum(USERLOGS.KB_UPLOADED) AS kusum\nFROM USERLOGS\nWHERE DatePart(dd,USERLOGS.LOGIN)=DatePart(dd,?)\nAND DatePart(mm,USERLOGS.LOGIN)=DatePart(mm,?)\nAND DatePart(yyyy,USERLOGS.LOGIN)=DatePart(yyyy,?)\nGROUP BY DatePart(hh,LOGIN)";
			}
			else
			{
                // The PARAMETERS clause declares one named date that is reused in all three
                // comparisons, so this branch binds a single parameter.
                query = "PARAMETERS [CheckDate] DateTime;" + 
                    "SELECT DatePart(\"h\",LOGIN) AS [Hour], Sum(USERLOGS.KB_DOWNLOADED) AS kdsum, Sum(USERLOGS.KB_UPLOADED) AS kusum";
                query += " FROM USERLOGS";
                query += " WHERE DatePart(\"d\",USERLOGS.LOGIN)=DatePart(\"d\",[CheckDate])";
                query += " And DatePart(\"m\",USERLOGS.LOGIN)=DatePart(\"m\",[CheckDate])";
                query += " And DatePart(\"yyyy\",USERLOGS.LOGIN)=DatePart(\"yyyy\",[CheckDate])";
                query += " GROUP BY DatePart(\"h\",LOGIN)";
			}


            DataSet mydataset = new DataSet();
            // Fill opens the connection when it is closed and closes it again afterwards, so no
            // explicit Open or Close is needed here.
            OleDbConnection conn = new OleDbConnection(csrv.ConnectionString);
            OleDbDataAdapter adapter = new OleDbDataAdapter(query, conn);
			if(csrv.IsSQLProvider)
			{
				// OleDb binds ? markers by position, not by name. These three parameters fill the
				// day, month and year comparisons in that order, and their names do not matter.
				adapter.SelectCommand.Parameters.Add("@d1",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
				adapter.SelectCommand.Parameters.Add("@d2",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
				adapter.SelectCommand.Parameters.Add("@d3",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
			}
			else
			{
                adapter.SelectCommand.Parameters.Add("[CheckDate]",OleDbType.Date).Value = StatsCalendarPopup.SelectedDate;
			}

            adapter.Fill(mydataset);
            // The single SELECT yields one table with one row per hour that had at least one log
            // row.
            DataTable statsTable = mydataset.Tables[0];

            // The chart is emptied and titled first, so a query without rows shows an empty chart
            // rather than the one drawn before.
            ServerChartControl.Charts.Clear();
            ServerChartControl.ChartTitle.Text = "Daily Data Transfer Graph";
            // Without rows no series is added and the axis and unit settings are left untouched.
            if(statsTable.Rows.Count>0)
            {
                // db_max tracks the largest single bar over both series, so downloads and uploads
                // share one unit.
                double db_max = 0;
                int i;
                for(i=0;i<statsTable.Rows.Count;i++)
                {
                    double db = Convert.ToDouble(statsTable.Rows[i]["kdsum"]);
                    // Looking up "hour" finds the [Hour] alias because DataTable column names
                    // match case-insensitively when no exact match exists. The sums are read as
                    // double and stored as float.
                    downloaded[Convert.ToInt32(statsTable.Rows[i]["hour"])] = (float)db;
                    if(db>db_max)
                        db_max = db;
                    db = Convert.ToDouble(statsTable.Rows[i]["kusum"]);
                    uploaded[Convert.ToInt32(statsTable.Rows[i]["hour"])] = (float)db;
                    if(db>db_max)
                        db_max = db;
                }
           
                // TRIMMING UNITS
                TrimSize(ref db_max,ref units);

                MyColumnChart bar1 = new MyColumnChart();
                MyColumnChart bar2 = new MyColumnChart();
               
                // Every hour gets a point in both series, zero or not. Each value is divided by
                // 1024 once for MB or twice for GB; with a 5000 KB maximum the unit is MB, and a
                // 2048 KB hour plots as 2.00.
                for(i=0;i<24;i++)
                {
                    float db1 = 0;

                    if(units == "KB")
                    {
                        // ADDING BARS
                        bar1.Data.Add(new ChartPoint(i.ToString(),downloaded[i]));
                        bar2.Data.Add(new ChartPoint(i.ToString(),uploaded[i]));
                    }
                    else if(units == "MB")
                    {
                        db1 = downloaded[i]/1024;
                        bar1.Data.Add(new ChartPoint(i.ToString(),db1));
                        db1 = uploaded[i]/1024;
                        bar2.Data.Add(new ChartPoint(i.ToString(),db1));
                    }
                    else if(units == "GB")
                    {
                        db1 = downloaded[i]/1024/1024;
                        bar1.Data.Add(new ChartPoint(i.ToString(),db1));
                        db1 = uploaded[i]/1024/1024;
                        bar2.Data.Add(new ChartPoint(i.ToString(),db1));
                    }
                }

                // CUSTOMIZING
                bar1.DataLabels.NumberFormat = "0.00";
                // Both series get identical styling except color and legend, and the legend
                // carries the unit chosen by TrimSize.
                bar1.DataLabels.Visible = true;
                bar1.DataLabels.Font = new Font("Tahoma", 6);
                bar1.Fill.Color = Color.Chartreuse;
                bar1.MaxColumnWidth = 1000;
                bar1.ShowLegend = true;
                bar1.ShowLineMarkers = false;
                bar1.Legend = units + " Downloaded";

                bar2.DataLabels.NumberFormat = "0.00";
                bar2.DataLabels.Visible = true;
                bar2.DataLabels.Font = new Font("Tahoma", 6);
                bar2.Fill.Color = Color.SaddleBrown;
                bar2.MaxColumnWidth = 1000;
                bar2.ShowLegend = true;
                bar2.ShowLineMarkers = false;
                bar2.Legend = units + " Uploaded";


                ServerChartControl.XTitle.Text = "Hours";
                ServerChartControl.ShowTitlesOnBackground = true;
                // The axis format appends the same unit, such as "{0:N} MB", so axis numbers match
                // the scaled bar values.
                ServerChartControl.YValuesFormat = "{0:N} " + units;

                // ADDING LINES TO CHART
                ServerChartControl.Charts.Add(bar1);
                ServerChartControl.Charts.Add(bar2);


            }
        }

        /// <summary>
        /// Charts daily download and upload totals across the selected month, one column per
        /// calendar day from 1 to the month's length taken from month_ht.
        /// </summary>
        private void MonthlyDataTransferChart()
        {
            string units = "KB";
            // Array length is the day count of the selected month, 30 for April. It depends on
            // month_ht having been filled in Page_Load during the same request.
            float[] downloaded = new float[Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month])];
            float[] uploaded = new float[Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month])];

            for(int i=0;i<Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month]);i++)
            {
                downloaded[i] = 0;
                uploaded[i] = 0;
            }

            string query = "";

            CServerClass csrv = new CServerClass();

			if(csrv.IsSQLProvider)
			{
				// Gives day-of-month totals for the selected month and year, with two ? markers
				// that are both bound to the selected date.
				query = "SELECT DatePart(dd,LOGIN) AS [Day], Sum(USERLOGS.KB_DOWNLOADED) AS kdsum, Sum(USERLOGS.KB_UPLOADED) AS kusum FROM USERLOGS WHERE DatePart(mm,USERLOGS.LOGIN)=DatePart(mm,?) AND DatePart(yyyy,USERLOGS.LOGIN)=DatePart(yyyy,?) GROUP BY DatePart(dd,LOGIN);";
			}
			else
			{
				query = "PARAMETERS [CheckDate] DateTime;" + 
                   "SELECT DatePart(\"d\",LOGIN) AS [Day], Sum(USERLOGS.KB_DOWNLOADED) AS kdsum, Sum(USERLOGS.KB_UPLOADED) AS kusum";
				query += " FROM USERLOGS";
				query += " WHERE DatePart(\"m\",USERLOGS.LOGIN)=DatePart(\"m\",[CheckDate])";
				query += " And DatePart(\"yyyy\",USERLOGS.LOGIN)=DatePart(\"yyyy\",[CheckDate])";
				query += " GROUP BY DatePart(\"d\",LOGIN)";
			}

            DataSet mydataset = new DataSet();
            OleDbConnection conn = new OleDbConnection(csrv.ConnectionString);
            OleDbDataAdapter adapter = new OleDbDataAdapter(query, conn);
			if(csrv.IsSQLProvider)
			{
				// Two positional parameters here, matching the month and year comparisons in
				// order.
				adapter.SelectCommand.Parameters.Add("@d1",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
				adapter.SelectCommand.Parameters.Add("@d2",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
			}
			else
			{
				adapter.SelectCommand.Parameters.Add("[CheckDate]",OleDbType.Date).Value = StatsCalendarPopup.SelectedDate;
			}

            adapter.Fill(mydataset);
            DataTable statsTable = mydataset.Tables[0];

            ServerChartControl.Charts.Clear();
            ServerChartControl.ChartTitle.Text = "Monthly Data Transfer Graph";
            if(statsTable.Rows.Count>0)
            {
                double db_max = 0;
                int i;
                for(i=0;i<statsTable.Rows.Count;i++)
                {
                    double db = Convert.ToDouble(statsTable.Rows[i]["kdsum"]);
                    // Days come back as 1 to N, so one is subtracted to get the array slot; day 31
                    // lands in slot 30.
                    downloaded[Convert.ToInt32(statsTable.Rows[i]["day"])-1] = (float)db;
                    if(db>db_max)
                        db_max = db;
                    db = Convert.ToDouble(statsTable.Rows[i]["kusum"]);
                    uploaded[Convert.ToInt32(statsTable.Rows[i]["day"])-1] = (float)db;
                    if(db>db_max)
                        db_max = db;
                }
                
                // TRIMMING UNITS
                TrimSize(ref db_max,ref units);
                MyColumnChart bar1 = new MyColumnChart();
                MyColumnChart bar2 = new MyColumnChart();
                // The loop runs over every day of the month and labels each point day = i + 1, so
                // a day with no rows still shows a zero column.
                for(i=0;i<Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month]);i++)
                {
                    float db1 = 0;
                    int day = i+1;

                    if(units == "KB")
                    {
                        // ADDING BARS
                        bar1.Data.Add(new ChartPoint(day.ToString(),downloaded[i]));
                        bar2.Data.Add(new ChartPoint(day.ToString(),uploaded[i]));
                    }
                    else if(units == "MB")
                    {
                        db1 = downloaded[i]/1024;
                        bar1.Data.Add(new ChartPoint(day.ToString(),db1));
                        db1 = uploaded[i]/1024;
                        bar2.Data.Add(new ChartPoint(day.ToString(),db1));
                    }
                    else if(units == "GB")
                    {
                        db1 = downloaded[i]/1024/1024;
                        bar1.Data.Add(new ChartPoint(day.ToString(),db1));
                        db1 = uploaded[i]/1024/1024;
                        bar2.Data.Add(new ChartPoint(day.ToString(),db1));
                    }
                }

                // CUSTOMIZING BARS
                bar1.DataLabels.NumberFormat = "0.00";
                bar1.DataLabels.Visible = true;
                bar1.DataLabels.Font = new Font("Tahoma", 6);
                bar1.Fill.Color = Color.Chartreuse;
                bar1.MaxColumnWidth = 1000;
                bar1.ShowLegend = true;
                bar1.ShowLineMarkers = false;
                bar1.Legend = units + " Downloaded";

                bar2.DataLabels.NumberFormat = "0.00";
                bar2.DataLabels.Visible = true;
                bar2.DataLabels.Font = new Font("Tahoma", 6);
                bar2.Fill.Color = Color.SaddleBrown;
                bar2.MaxColumnWidth = 1000;
                bar2.ShowLegend = true;
                bar2.ShowLineMarkers = false;
                bar2.Legend = units + " Uploaded";

                ServerChartControl.XTitle.Text = "Days";
                ServerChartControl.ShowTitlesOnBackground = true;
                ServerChartControl.YValuesFormat = "{0:N} " + units;

                // ADDING BARS TO CHART
                ServerChartControl.Charts.Add(bar1);
                ServerChartControl.Charts.Add(bar2);
            }
        }


        /// <summary>
        /// Charts download and upload totals per month of the selected date's year, labeled with
        /// the short month names.
        /// </summary>
        private void YearlyDataTransferChart()
        {
            string units = "KB";
            float[] downloaded = new float[12];
            float[] uploaded = new float[12];

            for(int i=0;i<12;i++)
            {
                downloaded[i] = 0;
                uploaded[i] = 0;
            }

            string query = "";

            CServerClass csrv = new CServerClass();

			if(csrv.IsSQLProvider)
			{
				// Only the year is compared, so any date within the year gives the same result;
				// one ? marker takes one parameter.
				query = "SELECT DatePart(mm,LOGIN) AS [Month], Sum(USERLOGS.KB_DOWNLOADED) AS kdsum, Sum(USERLOGS.KB_UPLOADED) AS kusum\nFROM USERLOGS\nWHERE DatePart(yyyy,[LOGIN])=DatePart(yyyy,?)\nGROUP BY DatePart(mm,LOGIN);";
			}
			else
			{
                query = "PARAMETERS [CheckDate] DateTime;" + 
                    "SELECT DatePart(\"m\",LOGIN) AS [Month], Sum(USERLOGS.KB_DOWNLOADED) AS kdsum, Sum(USERLOGS.KB_UPLOADED) AS kusum";
                query += " FROM USERLOGS";
                query += " WHERE DatePart(\"yyyy\",[LOGIN])=DatePart(\"yyyy\",[CheckDate])";
                query += " GROUP BY DatePart(\"m\",LOGIN)";
			}


            DataSet mydataset = new DataSet();
            OleDbConnection conn = new OleDbConnection(csrv.ConnectionString);
            OleDbDataAdapter adapter = new OleDbDataAdapter(query, conn);
			if(csrv.IsSQLProvider)
			{
				adapter.SelectCommand.Parameters.Add("@d1",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
			}
			else
			{
                adapter.SelectCommand.Parameters.Add("[CheckDate]",OleDbType.Date).Value = StatsCalendarPopup.SelectedDate;
			}

            adapter.Fill(mydataset);
            DataTable statsTable = mydataset.Tables[0];

            ServerChartControl.Charts.Clear();
            ServerChartControl.ChartTitle.Text = "Yearly Data Transfer Graph";
            if(statsTable.Rows.Count>0)
            {
                double db_max = 0;
                int i;
                for(i=0;i<statsTable.Rows.Count;i++)
                {
                    double db = Convert.ToDouble(statsTable.Rows[i]["kdsum"]);
                    // Month numbers 1 to 12 become slots 0 to 11, the same index used for the
                    // months labels.
                    downloaded[Convert.ToInt32(statsTable.Rows[i]["month"])-1] = (float)db;
                    if(db>db_max)
                        db_max = db;
                    db = Convert.ToDouble(statsTable.Rows[i]["kusum"]);
                    uploaded[Convert.ToInt32(statsTable.Rows[i]["month"])-1] = (float)db;
                    if(db>db_max)
                        db_max = db;
                }
           
                // TRIMMING UNITS
                TrimSize(ref db_max,ref units);
                MyColumnChart bar1 = new MyColumnChart();
                MyColumnChart bar2 = new MyColumnChart();
                // Each series always gets twelve points, however many months had rows.
                for(i=0;i<12;i++)
                {
                    float db1 = 0;
                    if(units == "KB")
                    {
                        // ADDING BARS
                        bar1.Data.Add(new ChartPoint(months[i],downloaded[i]));
                        bar2.Data.Add(new ChartPoint(months[i],uploaded[i]));
                    }
                    else if(units == "MB")
                    {
                        db1 = downloaded[i]/1024;
                        bar1.Data.Add(new ChartPoint(months[i],db1));
                        db1 = uploaded[i]/1024;
                        bar2.Data.Add(new ChartPoint(months[i],db1));
                    }
                    else if(units == "GB")
                    {
                        db1 = downloaded[i]/1024/1024;
                        bar1.Data.Add(new ChartPoint(months[i],db1));
                        db1 = uploaded[i]/1024/1024;
                        bar2.Data.Add(new ChartPoint(months[i],db1));
                    }
                }

                // CUSTOMIZING BARS
                bar1.DataLabels.NumberFormat = "0.00";
                bar1.DataLabels.Visible = true;
                bar1.DataLabels.Font = new Font("Tahoma", 6);
                bar1.Fill.Color = Color.Chartreuse;
                bar1.MaxColumnWidth = 1000;
                bar1.ShowLegend = true;
                bar1.ShowLineMarkers = false;
                bar1.Legend = units + " Downloaded";

                bar2.DataLabels.NumberFormat = "0.00";
                bar2.DataLabels.Visible = true;
                bar2.DataLabels.Font = new Font("Tahoma", 6);
                bar2.Fill.Color = Color.SaddleBrown;
                bar2.MaxColumnWidth = 1000;
                bar2.ShowLegend = true;
                bar2.ShowLineMarkers = false;
                bar2.Legend = units + " Uploaded";

                ServerChartControl.XTitle.Text = "Months";
                ServerChartControl.ShowTitlesOnBackground = true;
                ServerChartControl.YValuesFormat = "{0:N} " + units;

                // ADDING BARS TO CHART
                ServerChartControl.Charts.Add(bar1);
                ServerChartControl.Charts.Add(bar2);


            }
        }

        /// <summary>
        /// Charts the number of log rows per hour of the selected day as a single column series,
        /// with no unit scaling.
        /// </summary>
        private void DailyConnectionChart()
        {
            // "Lg" is only appended to the Y axis format; counts are never divided.
            string units = "Lg";
            float[] logins = new float[24];

            for(int i=0;i<24;i++)
            {
                logins[i] = 0;
            }

            string query = "";

            CServerClass csrv = new CServerClass();

			if(csrv.IsSQLProvider)
			{
				// Counts log rows per hour instead of summing traffic; the day, month and year
				// filters match the daily transfer query.
				query = "SELECT DatePart(hh,USERLOGS.LOGIN) AS [Hour], Count(USERLOGS.LOGIN) AS logincount\nFROM USERLOGS\nWHERE DatePart(dd,USERLOGS.LOGIN)=DatePart(dd,?)\nAND DatePart(mm,USERLOGS.LOGIN)=DatePart(mm,?)\nAND DatePart(yyyy,USERLOGS.LOGIN)=DatePart(yyyy,?)\nGROUP BY DatePart(hh,USERLOGS.LOGIN);";
			}
			else
			{
				query = "PARAMETERS [CheckDate] DateTime;" + 
                    "SELECT DatePart(\"h\",USERLOGS.LOGIN) AS [Hour], Count(USERLOGS.LOGIN) AS logincount";
				query += " FROM USERLOGS WHERE DatePart(\"d\",USERLOGS.LOGIN)=DatePart(\"d\",[CheckDate])";
				query += " AND DatePart(\"m\",USERLOGS.LOGIN)=DatePart(\"m\",[CheckDate])";
				query += " AND DatePart(\"yyyy\",USERLOGS.LOGIN)=DatePart(\"yyyy\",[CheckDate])\nGROUP BY DatePart(\"h\",USERLOGS.LOGIN)";
			}

            DataSet mydataset = new DataSet();
            OleDbConnection conn = new OleDbConnection(csrv.ConnectionString);
            OleDbDataAdapter adapter = new OleDbDataAdapter(query, conn);
			if(csrv.IsSQLProvider)
			{
				adapter.SelectCommand.Parameters.Add("@d1",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
				adapter.SelectCommand.Parameters.Add("@d2",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
				adapter.SelectCommand.Parameters.Add("@d3",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
			}
			else
			{
				adapter.SelectCommand.Parameters.Add("[CheckDate]",OleDbType.Date).Value = StatsCalendarPopup.SelectedDate;
			}

            adapter.Fill(mydataset);
            DataTable statsTable = mydataset.Tables[0];

            ServerChartControl.Charts.Clear();
            ServerChartControl.ChartTitle.Text = "Daily Connection Graph";
            if(statsTable.Rows.Count>0)
            {
                int i;
                for(i=0;i<statsTable.Rows.Count;i++)
                {
                    double db = Convert.ToDouble(statsTable.Rows[i]["logincount"]);
                    // Counts are stored in hour slots 0 to 23 as floats for the chart points.
                    logins[Convert.ToInt32(statsTable.Rows[i]["hour"])] = (float)db;
                }
                MyColumnChart bar1 = new MyColumnChart();
                for(i=0;i<24;i++)
                {
                    // ADDING BARS
                    bar1.Data.Add(new ChartPoint(i.ToString(),logins[i]));
                }

                // CUSTOMIZING BAR
                bar1.DataLabels.NumberFormat = "0";
                // Labels use whole numbers ("0") for counts, unlike the two-decimal labels of the
                // transfer charts.
                bar1.DataLabels.Visible = true;
                bar1.DataLabels.Font = new Font("Tahoma", 6);
                bar1.Fill.Color = Color.Chartreuse;
                bar1.ShowLegend = true;
                bar1.ShowLineMarkers = false;
                bar1.Legend = "Logins";

                ServerChartControl.XTitle.Text = "Hours";
                ServerChartControl.ShowTitlesOnBackground = true;
                ServerChartControl.YValuesFormat = "{0:N} " + units;

                // ADDING BAR TO CHART
                ServerChartControl.Charts.Add(bar1);
            }
        }

        /// <summary>
        /// Charts login counts for each day of the selected month, with the array sized from
        /// month_ht like the monthly transfer chart.
        /// </summary>
        private void MonthlyConnectionChart()
        {
            string units = "Lg";
            float[] logins = new float[Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month])];

            for(int i=0;i<Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month]);i++)
            {
                logins[i] = 0;
            }

            string query = "";

            CServerClass csrv = new CServerClass();

			if(csrv.IsSQLProvider)
			{
				query = "SELECT DatePart(dd,LOGIN) AS [Day], Count(USERLOGS.LOGIN) AS logincount\nFROM USERLOGS\nWHERE DatePart(mm,USERLOGS.LOGIN)=DatePart(mm,?)\nAND DatePart(yyyy,USERLOGS.LOGIN)=DatePart(yyyy,?)\nGROUP BY DatePart(dd,LOGIN);";
			}
			else
			{
				query = "PARAMETERS [CheckDate] DateTime;" + 
                    "SELECT DatePart(\"d\",LOGIN) AS [Day], Count(USERLOGS.LOGIN) AS logincount";
				query += " FROM USERLOGS";
				query += " WHERE DatePart(\"m\",USERLOGS.LOGIN)=DatePart(\"m\",[CheckDate])";
				query += " And DatePart(\"yyyy\",USERLOGS.LOGIN)=DatePart(\"yyyy\",[CheckDate])";
				query += " GROUP BY DatePart(\"d\",LOGIN)";
			}

            DataSet mydataset = new DataSet();
            OleDbConnection conn = new OleDbConnection(csrv.ConnectionString);
            OleDbDataAdapter adapter = new OleDbDataAdapter(query, conn);
			if(csrv.IsSQLProvider)
			{
				adapter.SelectCommand.Parameters.Add("@d1",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
				adapter.SelectCommand.Parameters.Add("@d2",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
			}
			else
			{
				adapter.SelectCommand.Parameters.Add("[CheckDate]",OleDbType.Date).Value = StatsCalendarPopup.SelectedDate;
			}

            adapter.Fill(mydataset);
            DataTable statsTable = mydataset.Tables[0];

            ServerChartControl.Charts.Clear();
            ServerChartControl.ChartTitle.Text = "Monthly Connection Graph";
            if(statsTable.Rows.Count>0)
            {
                int i;
                for(i=0;i<statsTable.Rows.Count;i++)
                {
                    double db = Convert.ToDouble(statsTable.Rows[i]["logincount"]);
                    // Day 1 maps to slot 0, so the last day of the month fills the last slot.
                    logins[Convert.ToInt32(statsTable.Rows[i]["day"])-1] = (float)db;
                }
                MyColumnChart bar1 = new MyColumnChart();
                // One point per day of the month, labeled with the day number, zero where no rows
                // came back.
                for(i=0;i<Convert.ToInt32(month_ht[StatsCalendarPopup.SelectedDate.Month]);i++)
                {
                    int day = i+1;
                    // ADDING BAR
                    bar1.Data.Add(new ChartPoint(day.ToString(),logins[i]));
                }

                // CUSTOMIZING BAR
                bar1.DataLabels.NumberFormat = "0";
                bar1.DataLabels.Visible = true;
                bar1.DataLabels.Font = new Font("Tahoma", 6);
                bar1.Fill.Color = Color.Chartreuse;
                bar1.ShowLegend = true;
                bar1.ShowLineMarkers = false;
                bar1.Legend = "Logins";

                ServerChartControl.XTitle.Text = "Days";
                ServerChartControl.ShowTitlesOnBackground = true;
                ServerChartControl.YValuesFormat = "{0:N} " + units;

                // ADDING BAR TO CHART
                ServerChartControl.Charts.Add(bar1);
            }
        }

        /// <summary>
        /// Charts login counts for each month of the selected year, labeled with the short month
        /// names.
        /// </summary>
        private void YearlyConnectionChart()
        {
            string units = "Lg";
            float[] logins = new float[12];

            for(int i=0;i<12;i++)
            {
                logins[i] = 0;
            }

            string query = "";

            CServerClass csrv = new CServerClass();

			if(csrv.IsSQLProvider)
			{
				query = "SELECT DatePart(mm,LOGIN) AS [Month], Count(USERLOGS.LOGIN) AS logincount\nFROM USERLOGS\nWHERE DatePart(yyyy,[LOGIN])=DatePart(yyyy,?)\nGROUP BY DatePart(mm,LOGIN);";
			}
			else
			{
				query = "PARAMETERS [CheckDate] DateTime;" + 
                    "SELECT DatePart(\"m\",LOGIN) AS [Month], Count(USERLOGS.LOGIN) AS logincount";
				query += " FROM USERLOGS";
				query += " WHERE DatePart(\"yyyy\",[LOGIN])=DatePart(\"yyyy\",[CheckDate])";
				query += " GROUP BY DatePart(\"m\",LOGIN)";
			}

            DataSet mydataset = new DataSet();
            OleDbConnection conn = new OleDbConnection(csrv.ConnectionString);
            OleDbDataAdapter adapter = new OleDbDataAdapter(query, conn);
			if(csrv.IsSQLProvider)
			{
				adapter.SelectCommand.Parameters.Add("@d1",OleDbType.DBTimeStamp).Value = StatsCalendarPopup.SelectedDate;
			}
			else
			{
				adapter.SelectCommand.Parameters.Add("[CheckDate]",OleDbType.Date).Value = StatsCalendarPopup.SelectedDate;
			}

            adapter.Fill(mydataset);
            DataTable statsTable = mydataset.Tables[0];

            ServerChartControl.Charts.Clear();
            ServerChartControl.ChartTitle.Text = "Yearly Connection Graph";
            if(statsTable.Rows.Count>0)
            {
                int i;
                for(i=0;i<statsTable.Rows.Count;i++)
                {
                    double db = Convert.ToDouble(statsTable.Rows[i]["logincount"]);

                    // Month 1 to 12 maps to slot 0 to 11, lining up with the months labels.
                    logins[Convert.ToInt32(statsTable.Rows[i]["month"])-1] = (float)db;
                }
                MyColumnChart bar1 = new MyColumnChart();
                for(i=0;i<12;i++)
                {
                    // ADDING BAR
                    bar1.Data.Add(new ChartPoint(months[i],logins[i]));
                }

                // CUSTOMIZING BAR
                bar1.DataLabels.NumberFormat = "0";
                bar1.DataLabels.Visible = true;
                bar1.DataLabels.Font = new Font("Tahoma", 6);
                bar1.Fill.Color = Color.Chartreuse;
                bar1.ShowLegend = true;
                bar1.ShowLineMarkers = false;
                bar1.Legend = "Logins";

                ServerChartControl.XTitle.Text = "Months";
                ServerChartControl.ShowTitlesOnBackground = true;
                ServerChartControl.YValuesFormat = "{0:N} " + units;

                // ADDING BAR TO CHART
                ServerChartControl.Charts.Add(bar1);
            }
        }
		#region Web Form Designer generated code
		/// <summary>
		/// Wires the event handlers before the base Init runs, so Load and the control events are
		/// hooked up before the page raises them.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.StatsCalendarPopup.Command += new CommandEventHandler(this.StatsCalendarPopup_Command);
            this.StatsCalendarPopup.DateChanged += new eWorld.UI.DateChangedEventHandler(this.OnDateChanged);
            StatsTypeDropDownList.SelectedIndexChanged += new EventHandler(OnStatsTypeSelected);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        /// <summary>
        /// Rebuilds the chart named by the list's displayed text, then redraws it; if the text
        /// matches none of the six entries, no builder runs. Each builder reads
        /// StatsCalendarPopup.SelectedDate, so the result follows both the list and the calendar.
        /// </summary>
        private void UpdateStats()
        {
                // Matching is on the visible item text, so an item renamed in the markup must be
                // renamed in these strings too.
                if (StatsTypeDropDownList.SelectedItem.Text == "Monthly Data Transfers")
                {
                    MonthlyDataTransferChart();
                    ServerChartControl.RedrawChart();
                }
                else if (StatsTypeDropDownList.SelectedItem.Text == "Monthly Logins")
                {
                    MonthlyConnectionChart();
                    ServerChartControl.RedrawChart();
                }
                else if (StatsTypeDropDownList.SelectedItem.Text == "Daily Data Transfers")
                {
                    DailyDataTransferChart();
                    ServerChartControl.RedrawChart();
                }
                else if (StatsTypeDropDownList.SelectedItem.Text == "Daily Logins")
                {
                    DailyConnectionChart();
                    ServerChartControl.RedrawChart();
                }
                else if (StatsTypeDropDownList.SelectedItem.Text == "Yearly Data Transfers")
                {
                    YearlyDataTransferChart();
                    ServerChartControl.RedrawChart();
                }
                else if (StatsTypeDropDownList.SelectedItem.Text == "Yearly Logins")
                {
                    YearlyConnectionChart();
                    ServerChartControl.RedrawChart();
                }
        }
        /// <summary>
        /// Controls are declared protected so the page binds them to the markup elements with the
        /// same IDs.
        /// </summary>
        protected System.Web.UI.WebControls.Label PageTitleLabel;
        protected skmMenu.Menu NavMenu;

        /// <summary>
        /// A new chart type, a new date or a calendar command each rerun UpdateStats with the
        /// current list item and date.
        /// </summary>
        private void OnStatsTypeSelected(object sender, EventArgs e)
        {
            UpdateStats();
        }

        private void OnDateChanged(object sender, EventArgs e)
        {
            UpdateStats();
        }

        private void StatsCalendarPopup_Command(object sender, CommandEventArgs e)
        {
            UpdateStats();
        }

        /// <summary>
        /// The single chart control that every builder clears, titles and fills.
        /// </summary>
        protected WebChart.ChartControl ServerChartControl;
        protected System.Web.UI.WebControls.Label StatsTypeLabel;
        protected System.Web.UI.WebControls.DropDownList StatsTypeDropDownList;
        protected System.Web.UI.WebControls.Label DateLabel;
        /// <summary>
        /// Its SelectedDate is the date every query is run against, and its year sizes month_ht.
        /// </summary>
        protected eWorld.UI.CalendarPopup StatsCalendarPopup;
    }
}
