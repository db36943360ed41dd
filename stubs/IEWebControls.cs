// Stands in for Microsoft's Internet Explorer Web Controls (TreeView, TabStrip, MultiPage): plain
// HTML versions, the tree's nodes as postback links and every page view shown.
namespace Microsoft.Web.UI.WebControls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	public delegate void SelectEventHandler(object sender, TreeViewSelectEventArgs e);

	public class TreeViewSelectEventArgs : EventArgs
	{
		public TreeViewSelectEventArgs(string oldNode, string newNode)
		{
			OldNode = oldNode;
			NewNode = newNode;
		}

		// Node indexes such as "0.1.2": the top-level index, then the child indexes.
		public string OldNode { get; private set; }
		public string NewNode { get; private set; }
	}

	// Inline CSS of a node, built from key/value pairs.
	public class NodeStyle
	{
		internal string Css = "";

		public void Add(string key, string value)
		{
			Css += key + ":" + value + ";";
		}
	}

	public class TreeNode
	{
		internal TreeNodeCollection Owner;
		private TreeNodeCollection nodes;

		public TreeNode()
		{
			Text = "";
			NodeData = "";
			DefaultStyle = new NodeStyle();
			nodes = new TreeNodeCollection(this);
		}

		public string Text { get; set; }
		public string NodeData { get; set; }
		public bool CheckBox { get; set; }
		public NodeStyle DefaultStyle { get; private set; }

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}

		public void Remove()
		{
			Owner.Remove(this);
		}

		// The node's index in its tree, or null once it (or a parent) has been removed.
		internal string Index
		{
			get
			{
				if (Owner == null)
					return null;
				string index = Owner.IndexOf(this).ToString();
				if (Owner.Parent == null)
					return index;
				string parent = Owner.Parent.Index;
				return parent == null ? null : parent + "." + index;
			}
		}
	}

	public class TreeNodeCollection : IEnumerable
	{
		private List<TreeNode> list = new List<TreeNode>();

		// The node holding this collection; null for the tree's top level.
		internal TreeNode Parent;

		internal TreeNodeCollection(TreeNode parent)
		{
			Parent = parent;
		}

		public int Count
		{
			get { return list.Count; }
		}

		public TreeNode this[int index]
		{
			get { return list[index]; }
		}

		public void Add(TreeNode node)
		{
			node.Owner = this;
			list.Add(node);
		}

		public void Remove(TreeNode node)
		{
			list.Remove(node);
			node.Owner = null;
		}

		public void Clear()
		{
			foreach (TreeNode node in list)
				node.Owner = null;
			list.Clear();
		}

		internal int IndexOf(TreeNode node)
		{
			return list.IndexOf(node);
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	public class TreeView : WebControl, IPostBackEventHandler
	{
		private TreeNodeCollection nodes = new TreeNodeCollection(null);

		// The selection follows its node when others are added or removed; it is dropped with it.
		private TreeNode selected;

		public event SelectEventHandler SelectedIndexChange;

		public TreeNodeCollection Nodes
		{
			get { return nodes; }
		}

		public string SelectedNodeIndex
		{
			get { return selected == null ? "" : (selected.Index ?? ""); }
			set { selected = GetNodeFromIndex(value); }
		}

		public TreeNode GetNodeFromIndex(string index)
		{
			if (string.IsNullOrEmpty(index))
				return null;
			TreeNode node = null;
			TreeNodeCollection level = nodes;
			foreach (string part in index.Split('.'))
			{
				int i;
				if (!int.TryParse(part, out i) || i < 0 || i >= level.Count)
					return null;
				node = level[i];
				level = node.Nodes;
			}
			return node;
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			string old = SelectedNodeIndex;
			SelectedNodeIndex = eventArgument;
			if (SelectedIndexChange != null)
				SelectedIndexChange(this, new TreeViewSelectEventArgs(old, eventArgument));
		}

		// The whole tree and the selection go into view state, as the pages fill the tree only
		// on the first request and change it in later ones.
		protected override object SaveViewState()
		{
			return new Triplet(base.SaveViewState(), SaveNodes(nodes), SelectedNodeIndex);
		}

		protected override void LoadViewState(object savedState)
		{
			Triplet state = (Triplet)savedState;
			base.LoadViewState(state.First);
			nodes.Clear();
			LoadNodes(nodes, (object[])state.Second);
			SelectedNodeIndex = (string)state.Third;
		}

		private static object[] SaveNodes(TreeNodeCollection level)
		{
			object[] saved = new object[level.Count];
			for (int i = 0; i < level.Count; i++)
			{
				TreeNode node = level[i];
				saved[i] = new object[] { node.Text, node.NodeData, node.CheckBox, node.DefaultStyle.Css, SaveNodes(node.Nodes) };
			}
			return saved;
		}

		private static void LoadNodes(TreeNodeCollection level, object[] saved)
		{
			foreach (object[] item in saved)
			{
				TreeNode node = new TreeNode();
				node.Text = (string)item[0];
				node.NodeData = (string)item[1];
				node.CheckBox = (bool)item[2];
				node.DefaultStyle.Css = (string)item[3];
				LoadNodes(node.Nodes, (object[])item[4]);
				level.Add(node);
			}
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			RenderNodes(writer, nodes, "");
		}

		private void RenderNodes(HtmlTextWriter writer, TreeNodeCollection level, string prefix)
		{
			if (level.Count == 0)
				return;
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			for (int i = 0; i < level.Count; i++)
			{
				TreeNode node = level[i];
				string index = prefix + i;
				writer.RenderBeginTag(HtmlTextWriterTag.Li);
				if (node.CheckBox)
				{
					writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
					writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
					writer.RenderBeginTag(HtmlTextWriterTag.Input);
					writer.RenderEndTag();
				}
				writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, index));
				if (node.DefaultStyle.Css.Length > 0)
					writer.AddAttribute(HtmlTextWriterAttribute.Style, node.DefaultStyle.Css);
				if (node == selected)
					writer.AddAttribute(HtmlTextWriterAttribute.Class, "selected");
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				if (node == selected)
					writer.RenderBeginTag(HtmlTextWriterTag.B);
				writer.Write(HttpUtility.HtmlEncode(node.Text));
				if (node == selected)
					writer.RenderEndTag();
				writer.RenderEndTag();
				RenderNodes(writer, node.Nodes, index + ".");
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
		}
	}

	// One tab of a TabStrip: <ie:Tab Text="General" />.
	public class Tab
	{
		public string Text { get; set; }
	}

	// The n-th tab links to the n-th PageView of the MultiPage named by TargetID.
	[ParseChildren(true, "Items")]
	public class TabStrip : WebControl
	{
		private List<Tab> items = new List<Tab>();

		public string TargetID { get; set; }

		public List<Tab> Items
		{
			get { return items; }
		}

		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			List<PageView> views = new List<PageView>();
			foreach (Control control in NamingContainer.FindControl(TargetID).Controls)
			{
				if (control is PageView)
					views.Add((PageView)control);
			}
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
					writer.Write(" | ");
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "#" + views[i].ClientID);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				writer.Write(HttpUtility.HtmlEncode(items[i].Text));
				writer.RenderEndTag();
			}
		}
	}

	// Holds the PageViews; all of them are rendered, one after the other.
	[ParseChildren(false), PersistChildren(true)]
	public class MultiPage : WebControl
	{
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}
	}

	// One page of a MultiPage: ordinary controls inside a <div> that the tabs link to.
	public class PageView : Control
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			RenderChildren(writer);
			writer.RenderEndTag();
		}
	}
}
