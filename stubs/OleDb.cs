// Stands in for System.Data.OleDb and the logs database behind it: the adapter evaluates the
// grouped DatePart queries of serverstats over the USERLOGS rows of the XML file named by "Data Source=".
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace System.Data.OleDb
{
	public enum OleDbType
	{
		Date,
		DBTimeStamp
	}

	public class OleDbConnection
	{
		public OleDbConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; set; }

		public string DataSource
		{
			get
			{
				foreach (string pair in ConnectionString.Split(';'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), "Data Source", StringComparison.OrdinalIgnoreCase))
						return pair.Substring(eq + 1).Trim().Trim('"', '\'');
				}
				return null;
			}
		}
	}

	public class OleDbParameter
	{
		public OleDbParameter(string name, OleDbType type)
		{
			ParameterName = name;
			OleDbType = type;
		}

		public string ParameterName { get; set; }
		public OleDbType OleDbType { get; set; }
		public object Value { get; set; }
	}

	public class OleDbParameterCollection
	{
		internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

		public OleDbParameter Add(string name, OleDbType type)
		{
			OleDbParameter p = new OleDbParameter(name, type);
			Items.Add(p);
			return p;
		}
	}

	public class OleDbCommand
	{
		public OleDbCommand(string commandText, OleDbConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
			Parameters = new OleDbParameterCollection();
		}

		public string CommandText { get; set; }
		public OleDbConnection Connection { get; set; }
		public OleDbParameterCollection Parameters { get; private set; }
	}

	public class OleDbDataAdapter
	{
		private int nextMarker;

		public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
		{
			SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
		}

		public OleDbCommand SelectCommand { get; set; }

		// Handles SELECT <DatePart key, Sum/Count columns> FROM t [WHERE DatePart = DatePart AND ...] GROUP BY <DatePart>.
		public int Fill(DataSet dataSet)
		{
			nextMarker = 0;
			string sql = SelectCommand.CommandText;
			// Access declares its parameters in front of the statement.
			sql = sql.Substring(Regex.Match(sql, @"^\s*PARAMETERS\b[^;]*;", RegexOptions.IgnoreCase).Length);
			Match q = Regex.Match(sql, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s+GROUP\s+BY\s+(.+?)\s*;?\s*$",
				RegexOptions.IgnoreCase | RegexOptions.Singleline);

			DataTable table = new DataTable("Table");
			List<Func<List<XmlElement>, object>> columns = new List<Func<List<XmlElement>, object>>();
			foreach (string item in SplitTopLevel(q.Groups[1].Value))
			{
				Match m = Regex.Match(item, @"^\s*(.+?)\s+AS\s+\[?(\w+)\]?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				string expr = m.Groups[1].Value;
				Match agg = Regex.Match(expr, @"^(Sum|Count)\(\s*(.+?)\s*\)$", RegexOptions.IgnoreCase);
				if (!agg.Success)
				{
					Func<XmlElement, int> key = DatePart(expr);
					table.Columns.Add(m.Groups[2].Value, typeof(int));
					columns.Add(rows => key(rows[0]));
				}
				else if (agg.Groups[1].Value.Equals("Sum", StringComparison.OrdinalIgnoreCase))
				{
					string col = ColumnName(agg.Groups[2].Value);
					table.Columns.Add(m.Groups[2].Value, typeof(double));
					// Sum here adds attribute values from the XML rows in memory, whereas OleDb
					// hands the statement to the provider to evaluate.
					columns.Add(rows => rows.Sum(r => XmlConvert.ToDouble(r.GetAttribute(col))));
				}
				else
				{
					string col = ColumnName(agg.Groups[2].Value);
					table.Columns.Add(m.Groups[2].Value, typeof(int));
					columns.Add(rows => rows.Count(r => r.HasAttribute(col)));
				}
			}

			List<Func<XmlElement, bool>> filters = new List<Func<XmlElement, bool>>();
			if (q.Groups[3].Success)
			{
				foreach (string cond in Regex.Split(q.Groups[3].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
				{
					int eq = cond.IndexOf('=');
					Func<XmlElement, int> left = DatePart(cond.Substring(0, eq));
					Func<XmlElement, int> right = DatePart(cond.Substring(eq + 1));
					filters.Add(r => left(r) == right(r));
				}
			}
			Func<XmlElement, int> groupBy = DatePart(q.Groups[4].Value);

			XmlDocument doc = new XmlDocument();
			doc.Load(SelectCommand.Connection.DataSource);
			SortedDictionary<int, List<XmlElement>> groups = new SortedDictionary<int, List<XmlElement>>();
			foreach (XmlElement row in doc.GetElementsByTagName(q.Groups[2].Value))
			{
				if (!filters.All(f => f(row)))
					continue;
				int g = groupBy(row);
				if (!groups.ContainsKey(g))
					groups[g] = new List<XmlElement>();
				groups[g].Add(row);
			}
			// Result rows come out sorted by the group key because of the SortedDictionary, an
			// order a database does not promise for GROUP BY without ORDER BY.
			foreach (List<XmlElement> rows in groups.Values)
				table.Rows.Add(columns.Select(c => c(rows)).ToArray());

			dataSet.Tables.Add(table);
			return table.Rows.Count;
		}

		// Splits a select list at the commas outside parentheses.
		private static IEnumerable<string> SplitTopLevel(string list)
		{
			int depth = 0, start = 0;
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] == '(')
					depth++;
				else if (list[i] == ')')
					depth--;
				else if (list[i] == ',' && depth == 0)
				{
					yield return list.Substring(start, i - start);
					start = i + 1;
				}
			}
			yield return list.Substring(start);
		}

		// DatePart(part, arg) with SQL Server (hh, dd, mm, yyyy) or Access ("h", "d", "m", "yyyy") parts.
		private Func<XmlElement, int> DatePart(string expr)
		{
			Match m = Regex.Match(expr, @"^\s*DatePart\(\s*""?(\w+)""?\s*,\s*(.+?)\s*\)\s*$", RegexOptions.IgnoreCase);
			Func<XmlElement, DateTime> arg = Argument(m.Groups[2].Value);
			switch (m.Groups[1].Value.ToLowerInvariant())
			{
				case "hh":
				case "h":
					return r => arg(r).Hour;
				case "dd":
				case "d":
					return r => arg(r).Day;
				case "mm":
				case "m":
					return r => arg(r).Month;
				case "yyyy":
					return r => arg(r).Year;
			}
			// Any other interval throws NotSupportedException here, including minute or quarter
			// parts that Access's DatePart accepts.
			throw new NotSupportedException("DatePart interval " + m.Groups[1].Value);
		}

		// A "?" marker takes the next parameter by position, a name that a parameter carries takes
		// that parameter, anything else is a column of the row.
		private Func<XmlElement, DateTime> Argument(string text)
		{
			// A named argument is bound here to the parameter with that name, whereas OleDb passes
			// parameters to the provider by position alone and ignores their names.
			OleDbParameter p = text == "?"
				? SelectCommand.Parameters.Items[nextMarker++]
				: SelectCommand.Parameters.Items.FirstOrDefault(x => string.Equals(x.ParameterName.Trim('[', ']'), text.Trim('[', ']'), StringComparison.OrdinalIgnoreCase));
			if (p != null)
				return r => Convert.ToDateTime(p.Value, CultureInfo.InvariantCulture);
			string col = ColumnName(text);
			return r => XmlConvert.ToDateTime(r.GetAttribute(col), XmlDateTimeSerializationMode.RoundtripKind);
		}

		// USERLOGS.LOGIN, [LOGIN] and LOGIN all name the LOGIN attribute.
		private static string ColumnName(string text)
		{
			return text.Substring(text.LastIndexOf('.') + 1).Trim('[', ']');
		}
	}
}
