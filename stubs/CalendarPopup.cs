// Stands in for eWorld.UI's CalendarPopup (a date picker web control): a yyyy-MM-dd date field
// that posts back when its date is changed.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace eWorld.UI
{
	public delegate void DateChangedEventHandler(object sender, EventArgs e);

	public class CalendarPopup : WebControl, IPostBackDataHandler
	{
		private string postBackScript;

		public DateTime SelectedDate
		{
			get
			{
				object date = ViewState["SelectedDate"];
				return date == null ? DateTime.Today : (DateTime)date;
			}
			set
			{
				ViewState["SelectedDate"] = value;
			}
		}

		public event DateChangedEventHandler DateChanged;

		public event CommandEventHandler Command;

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// Asked for before rendering so the page writes its __doPostBack function.
			postBackScript = Page.ClientScript.GetPostBackEventReference(this, "");
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			if (Enabled)
				writer.AddAttribute(HtmlTextWriterAttribute.Onchange, postBackScript);
			else
				writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
			writer.RenderBeginTag(HtmlTextWriterTag.Input);
			writer.RenderEndTag();
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			DateTime date;
			if (!DateTime.TryParseExact(postCollection[postDataKey], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				|| date == SelectedDate.Date)
				return false;
			SelectedDate = date;
			return true;
		}

		public void RaisePostDataChangedEvent()
		{
			if (DateChanged != null)
				DateChanged(this, EventArgs.Empty);
		}
	}
}
