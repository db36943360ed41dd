namespace MyCustomColumn
{
	using System;
	using System.Collections;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	///    A DataGrid column that shows a field's text and, in the edit row, a drop-down list of
	///    the choices in DataSource with the field's value selected (the cell's Controls[0]).
	/// </summary>
	public class DropDownColumn : DataGridColumn
	{
		public string DataField { get; set; }

		// The choices; set before each DataBind, not kept across requests (the edit row's
		// list keeps its items in its own view state).
		public ICollection DataSource { get; set; }

		public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
		{
			base.InitializeCell(cell, columnIndex, itemType);
			if (itemType == ListItemType.EditItem)
			{
				cell.Controls.Add(new DropDownList());
				cell.DataBinding += new EventHandler(BindEditCell);
			}
			else if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem ||
				itemType == ListItemType.SelectedItem)
			{
				cell.DataBinding += new EventHandler(BindCell);
			}
		}

		private string FieldValue(TableCell cell)
		{
			DataGridItem item = (DataGridItem)cell.Parent;
			return Convert.ToString(DataBinder.Eval(item.DataItem, DataField));
		}

		private void BindCell(object sender, EventArgs e)
		{
			TableCell cell = (TableCell)sender;
			cell.Text = FieldValue(cell);
		}

		private void BindEditCell(object sender, EventArgs e)
		{
			TableCell cell = (TableCell)sender;
			DropDownList list = (DropDownList)cell.Controls[0];
			foreach (object choice in DataSource)
				list.Items.Add(Convert.ToString(choice));
			ListItem current = list.Items.FindByValue(FieldValue(cell));
			if (current != null)
				current.Selected = true;
		}
	}
}
