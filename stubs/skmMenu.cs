// Stands in for skmMenu, the navigation menu control built from an XML file: here it renders
// the file's items as a row of plain links.
namespace skmMenu
{
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Xml;

	public class Menu : WebControl
	{
		// Physical path of the menu file: <menu><menuItem><text/><url/></menuItem>...</menu>;
		// items nested in <subMenu> are listed after their parent.
		public string DataSource { get; set; }

		public override void DataBind()
		{
			base.DataBind();
			XmlDocument doc = new XmlDocument();
			doc.Load(DataSource);
			XmlNodeList items = doc.SelectNodes("//menuItem");
			string[] links = new string[items.Count * 2];
			for (int i = 0; i < items.Count; i++)
			{
				links[2 * i] = items[i].SelectSingleNode("text").InnerText;
				links[2 * i + 1] = items[i].SelectSingleNode("url").InnerText;
			}
			// Kept in view state so pages that bind only on the first request keep their menu.
			ViewState["Links"] = links;
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "menu");
			base.AddAttributesToRender(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			string[] links = (string[])ViewState["Links"];
			if (links == null)
				return;
			for (int i = 0; i < links.Length; i += 2)
			{
				if (i > 0)
					writer.Write(" | ");
				writer.AddAttribute(HtmlTextWriterAttribute.Href, links[i + 1]);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.Write(HttpUtility.HtmlEncode(links[i]));
				writer.RenderEndTag();
			}
		}
	}
}
