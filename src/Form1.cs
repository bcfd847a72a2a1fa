/*
 * Edits an XML data file whose named Section elements are described by a separate schema document.
 * Main loads the schema and a board list before showing the form. Open turns each described
 * section of a chosen file into a labelled panel of controls, and Save As writes a new file
 * rebuilt from those controls. The controls holding the values are registered in controlmap under
 * the section name, and saving looks them up there; sections without a schema entry or without a
 * registered control are copied unchanged. The schema entry picks the control: a drop-down for a
 * value list, stacked text boxes for text format, a reorderable list box for a field list, or a
 * read-only box.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using System.IO;

namespace ConrepEditor
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Where the next section panel goes; X alternates between 5 and 325.
		/// </summary>
		private System.Drawing.Point nextlocation = new Point();
		/// <summary>
		/// The panel placed just before, whose height helps decide how far the next row drops.
		/// </summary>
		private Panel lastp = new Panel();
		/// <summary>
		/// Section name to the control holding its value (ComboBox, TextBox, ListBox, or a Panel of
		/// TextBoxes); Hashtable.Add throws ArgumentException if a section name repeats within one
		/// file.
		/// </summary>
		private Hashtable controlmap = new Hashtable();
		/// <summary>
		/// Stays a document with no DocumentElement until a data file loads, which SaveConrepXML
		/// checks.
		/// </summary>
		private XmlDocument data = new XmlDocument();
		private XmlDocument config = new XmlDocument();
		/// <summary>
		/// Board list that ControllerOrderMap searches for controller names.
		/// </summary>
		private XmlDocument allbds = new XmlDocument();
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		/// <summary>
		/// Checks both files exist before parsing either; the first missing file or any load
		/// exception shows a message and returns false.
		/// </summary>
		private bool LoadConfigFiles(string configfile, string allboardsfile){
			if(!File.Exists(configfile)){
				System.Windows.Forms.MessageBox.Show("Copy the conrep.xml file to the program directory and restart",
					"Missing conrep.xml file");
				return false;
			}
			if(!File.Exists(allboardsfile)){
				System.Windows.Forms.MessageBox.Show("Copy the allboards.xml file to the program directory and restart",
					"Missing allboards.xml file");
				return false;
			}
			try{
				config = new XmlDocument();
				config.Load(configfile);
				allbds = new XmlDocument();
				allbds.Load(allboardsfile);
			} catch(Exception e){
				System.Windows.Forms.MessageBox.Show(e.ToString(),
					"Exception while loading XML Configuration");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Parses into a separate document first, so a file that fails to load leaves the current
		/// data and panels untouched.
		/// </summary>
		private void LoadConrepXML(string datafile){
			XmlDocument newdata = new XmlDocument();
			try{
				newdata.Load(datafile);
			} catch(Exception e){
				MessageBox.Show(e.ToString(),"Exception while loading Conrep data file.");
				return;
			}
			data = newdata;
			//remove the intro text or the previous file's panels
			panel1.Controls.Clear();
			// Cleared with the panels so Add does not throw for a section name of the previous
			// file and saving finds only this file's controls.
			controlmap.Clear();
			//layout starts again in the left column
			nextlocation = new Point(5,0);
			lastp = new Panel();
			XmlNode configsec;
			//one control for each section the schema describes
			foreach(XmlNode s in data.SelectNodes("/Conrep/Section[@name]")){
				// A data section with no schema entry of the same name gets no control and is
				// later copied as it is.
				configsec = config.SelectSingleNode("/Conrep/Section[@name='"
					+s.Attributes["name"].Value+"']");
				if(configsec != null)
					CreateControlForSection(s,configsec);
			}
		}

		/// <summary>
		/// Children of the root other than named Section elements are not carried into the saved
		/// file; sections keep their order in the data file.
		/// </summary>
		private void SaveConrepXML(string datafile){
			//nothing has been opened yet, so there is nothing to save
			if(data.DocumentElement == null)
				return;
			// Loading from an XmlNodeReader over a shallow import gives a root element with the
			// data root's name and attributes but no children, and no XML declaration is written.
			XmlDocument newdocument = new XmlDocument();
			//copy root element
			newdocument.Load(new XmlNodeReader(newdocument.ImportNode(data.DocumentElement,false)));
			//find all sections
			XmlNodeList datasections = data.SelectNodes("/Conrep/Section[@name]");
			XmlNode node,configsec;
			//for each section - create new
			foreach(XmlNode s in datasections){
				configsec = config.SelectSingleNode("/Conrep/Section[@name='"
					+s.Attributes["name"].Value+"']");
				if(configsec == null)
					node = newdocument.ImportNode(s,true);
				else
					node = CreateSectionForControl(newdocument,s,configsec);
				newdocument.DocumentElement.AppendChild(node);
			}
			try{
				//the writer is closed on the exception path too
				using(XmlTextWriter writer = new XmlTextWriter(datafile,System.Text.Encoding.UTF8)){
					writer.Formatting = Formatting.Indented;
					newdocument.WriteContentTo(writer);
					writer.Flush();
					writer.Close();
				}
			} catch(Exception e){
				MessageBox.Show(e.ToString(),"Exception while saving Conrep data file.");
			}
		}

		/// <summary>
		/// Starts from a childless copy of the data section, which keeps its name and attributes,
		/// and fills it according to the exact type of the registered control.
		/// </summary>
		private XmlNode CreateSectionForControl(XmlDocument doc, XmlNode datasec, XmlNode configsection){
			XmlNode newsection = doc.ImportNode(datasec,false);
			string sectionname = datasec.Attributes["name"].Value;
			Control c = (Control) controlmap[sectionname];
			if(c == null){
				return doc.ImportNode(datasec,true);
			}
			// A Panel is the text-format case and its first child is the label, so two children
			// mean one TextBox, written as the section's direct text; with more, each box becomes
			// an element named after the first field name plus a counter, e.g. three boxes and
			// field name X give X0, X1, X2.
			if(c.GetType()==typeof(Panel)){
				if(c.Controls.Count == 2){
					newsection.AppendChild(doc.CreateTextNode(c.Controls[1].Text));
				} else {
					int i = 0;
					string basename = configsection.SelectSingleNode("Fields/Field[1]/Field_name/text()").Value;
					foreach(Control sub in c.Controls){
						if(sub.GetType() == typeof(TextBox)){
							XmlNode text;
							text=doc.CreateElement(basename + i.ToString());
							text.AppendChild(doc.CreateTextNode(sub.Text));
							newsection.AppendChild(text);
							i++;
						}
					}
				}
			} else if(c.GetType() == typeof(ComboBox) || c.GetType() == typeof(TextBox)){
				// The single text value is written as the section's direct text; a disabled box
				// writes back what it was loaded with.
				newsection.AppendChild(doc.CreateTextNode(c.Text));
			} else if(c.GetType() == typeof(ListBox)){
				string basename = configsection.SelectSingleNode("Fields/Field[1]/Field_name/text()").Value;
				int i = 0;
				foreach(object item in ((ListBox)c).Items){
					string key;
					// Mapped entries keep the raw data text in itemValue; unmapped entries are the
					// raw strings.
					if(item.GetType() == typeof(ListItem)){
						key = ((ListItem)item).itemValue;
					} else {
						key = (string)item;
					}
					// The first child of the original section whose text equals the entry's raw
					// value starts that entry's group.
					XmlNode node = datasec.SelectSingleNode("node()[text()='"+key+"']");
					// Copies the group up to the next sibling whose name starts with the first
					// field name, so other fields following a list field move with it; each copy
					// drops trailing digits and takes the new position, e.g. X5 and Y5 moved to
					// position 2 become X2 and Y2.
					do{
						XmlNode newnode = doc.CreateElement(node.Name.TrimEnd("0123456789".ToCharArray())+i);
						// Only each original node's first child goes into the renamed element.
						newnode.AppendChild(doc.ImportNode(node.FirstChild,true));
						newsection.AppendChild(newnode);
						node = node.NextSibling;
					}while(node != null && !node.Name.StartsWith(basename));
					i++;
				}
			}
			return newsection;
		}
		
		/// <summary>
		/// Checks the schema entry in a fixed order: empty-delete marker, value list, text format,
		/// field list, otherwise plain text. A value control is registered only when the section
		/// has data to show; otherwise the panel still holds the label alone.
		/// </summary>
		private void CreateControlForSection(XmlNode datasec, XmlNode configsec){
			//creating panel to contain label and data control
			Panel p = new Panel();
			//retrieving section name from attribute
			string sectionname = datasec.Attributes["name"].Value;
			//create label for section
			Label l = new Label();
			l.Text = sectionname.Replace('_',' ');
			l.Location = new Point(0,0);
			l.Width = 120;
			//if width still less than label width then expand
			if(l.Width < l.PreferredWidth)
				l.Height = 2*l.PreferredHeight;
			p.Controls.Add(l);
			//set up required vars
			XmlNodeList nodes = null;
			//determine the data control to use, and what data items were retrieved into it
			if((configsec.SelectSingleNode("empty_delete/text()[.='1']") != null)&&
				(datasec.SelectSingleNode("text()[.='EMPTY_DELETE']")!=null)){
				//empty delete, no data
				TextBox tb = new TextBox();
				tb.Location = new Point(l.Width,0);
				// Shown read-only with the marker text, which saving writes back as it is.
				tb.Enabled = false;
				tb.Text = "EMPTY_DELETE";
				p.Size = new Size(l.Width + tb.Width,Math.Max(l.Height,tb.Height));
				p.Controls.Add(tb);
				controlmap.Add(sectionname,tb);
			} else {
				//provide appropriate control and loaded data based on type
				if(configsec.SelectNodes("value/text()").Count > 0){
					//we have a drop down
					nodes = configsec.SelectNodes("value/text()");
					ComboBox cb = new ComboBox();
					cb.Location = new Point(l.Width,0);
					foreach(XmlNode n in nodes){
						cb.Items.Add(n.Value);
					}
					XmlNode value = datasec.SelectSingleNode("text()");
					// A value that is not among the schema's options, or no value at all, gives
					// index -1, which leaves nothing selected.
					cb.SelectedIndex = value == null ? -1 : cb.Items.IndexOf(value.Value);
					// DropDownList allows only the schema's options, so the saved text is one of
					// them, or empty while nothing is selected.
					cb.DropDownStyle = ComboBoxStyle.DropDownList;
					p.Controls.Add(cb);
					p.Size = new Size(l.Width + cb.Width,Math.Max(l.Height,cb.Height));
					controlmap.Add(sectionname,cb);
				} else if(configsec.SelectSingleNode("format[.='text']")!=null){
					//we have a multiline text
					XmlNode nametext = configsec.SelectSingleNode("Fields/Field[1]/Field_name/text()");
					if(nametext != null){
						nodes = datasec.SelectNodes("node()[starts-with(name(.), '"+nametext.Value+"')]/text()");
					}
					if(nodes == null || nodes.Count==0)
						nodes = datasec.SelectNodes("text()");
					// With no value at all no control is registered, so saving copies the section.
					if(nodes.Count > 0){
						Point min = new Point(0,0);
						Point maxmin = new Point(l.Width,0);
						int length = 0;
						// One box takes its maximum length from the section's length entry;
						// several take the first field's size.
						if(nodes.Count == 1){
							length = int.Parse(configsec.SelectSingleNode("length/text()").Value);
						} else {
							length = int.Parse(configsec.SelectSingleNode("Fields/Field[1]/Field_size/text()").Value);
						}
						// Boxes stack downward one box height apart; maxmin ends at the stack
						// height and min.X at the widest box, which size the panel.
						foreach(XmlNode n in nodes){
							TextBox tb = new TextBox();
							tb.Location = maxmin;
							tb.MaxLength = length;
							tb.Text = n.Value;
							p.Controls.Add(tb);
							maxmin.Offset(0,tb.Height);
							min.X = Math.Max(min.X,tb.Width);
						}
						p.Size = new Size(l.Width + min.X,Math.Max(l.Height,maxmin.Y));
						controlmap.Add(sectionname,p);
					}
				} else if(configsec.SelectNodes("Fields/Field").Count > 0){
					//we have a listbox
					string basename = configsec.SelectSingleNode("Fields/Field[1]/Field_name/text()").Value;
					// Entries keep document order, which saving reads back as list order.
					nodes = datasec.SelectNodes("node()[starts-with(name(.), '"+basename+"')]/text()");
					if(nodes.Count > 0){
						ListBox lb = new ListBox();
						lb.Location = new Point(l.Width, 0);
						// IPL_Order and Controller_Order show display names; saving reads each
						// ListItem's itemValue.
						Map m = GetMap(sectionname);
						if(m!=null){
							lb.DisplayMember = "itemText";
							lb.ValueMember = "itemValue";
						}
						foreach(XmlNode n in nodes){
							if(m!=null){
								lb.Items.Add(m.GetMapItem(n.Value));
							} else {
								lb.Items.Add(n.Value);
							}
						}
						// Up sits under the right half of the list and Down under the left; each
						// button keeps the list in its Tag so the shared handlers know which list
						// to move.
						Button up = new Button();
						up.Text = "Up";
						up.Width = lb.Width/2;
						up.Location = new Point(lb.Location.X + lb.Width/2,lb.Size.Height);
						up.Tag = lb;
						up.Click += new EventHandler(ub_Click);
						Button down = new Button();
						down.Text = "Down";
						down.Width = lb.Width/2;
						down.Location = new Point(lb.Location.X,lb.Size.Height);
						down.Tag = lb;
						down.Click += new EventHandler(db_Click);
						p.Controls.Add(lb);
						p.Controls.Add(up);
						p.Controls.Add(down);
						p.Size = new Size(l.Width+lb.Width,lb.Height+up.Height);
						controlmap.Add(sectionname,lb);
					}
				} else {
					// Any other described section shows its first text node read-only.
					nodes = datasec.SelectNodes("text()");
					if(nodes.Count > 0){
						TextBox tb = new TextBox();
						tb.Location = new Point(l.Width,0);
						tb.Enabled = false;
						tb.Text = nodes[0].Value;
						p.Size = new Size(l.Width + tb.Width,Math.Max(l.Height,tb.Height));
						p.Controls.Add(tb);
						controlmap.Add(sectionname,tb);
					}
				}
			}
			//place panel in main panel
			p.Location = nextlocation;
			// After a right-hand panel the next row starts below the taller panel of the row plus
			// 5: panels 40 and 60 high at Y 0 put the next row at Y 65.
			if(nextlocation.X == 5){
				nextlocation.Offset(320,0);
			} else {
				nextlocation.Offset(-320,Math.Max(lastp.Size.Height,p.Size.Height) + 5);
			}
			lastp = p;
			panel1.Controls.Add(p);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2,
																					  this.menuItem3,
																					  this.menuItem4,
																					  this.menuItem5});
			this.menuItem1.Text = "File";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItem2.Text = "&Open...";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItem3.Text = "&Save As...";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "E&xit";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.statusBar1.Location = new System.Drawing.Point(0, 401);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Size = new System.Drawing.Size(632, 24);
			this.statusBar1.TabIndex = 1;
			this.statusBar1.Text = "** Use second value for systems that do not support USB Boot.";
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panel1.AutoScroll = true;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.richTextBox1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(632, 400);
			this.panel1.TabIndex = 2;
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.richTextBox1.Enabled = false;
			this.richTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richTextBox1.ForeColor = System.Drawing.SystemColors.InfoText;
			this.richTextBox1.ImeMode = System.Windows.Forms.ImeMode.Off;
			this.richTextBox1.Location = new System.Drawing.Point(76, 68);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.richTextBox1.Size = new System.Drawing.Size(480, 256);
			this.richTextBox1.TabIndex = 1;
			this.richTextBox1.TabStop = false;
			this.richTextBox1.Text = "To begin, Open a data file captured using the conrep utility.\n\nEdit the fields as" +
				" you like.   When finished, Save the data file and apply it using the conrep uti" +
				"lity.\n\nNot all fields will be editable, nor will every possible field appear. ";
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(632, 425);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar1);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Conrep Data Editor";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The relative file names resolve against the current directory; if loading fails,
			// Main returns and the form never shows.
			Form1 mform = new Form1();
			/* load the xml config from file */
			if(mform.LoadConfigFiles("conrep.xml","allboards.xml"))
				Application.Run(mform);
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Conrep Data (*.dat)|*.dat";
			dlg.RestoreDirectory = true;
			if(dlg.ShowDialog() == DialogResult.OK){
				LoadConrepXML(dlg.FileName);
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Conrep Data (*.dat)|*.dat";
			dlg.RestoreDirectory = true;
			if(dlg.ShowDialog() == DialogResult.OK){
				// data is not replaced by the saved document, so each save rebuilds from the file
				// as opened plus current control values.
				SaveConrepXML(dlg.FileName);
			}
		}

		/// <summary>
		/// Swaps the selected entry with the one above and moves the selection along; nothing
		/// happens with no selection or at the top.
		/// </summary>
		private void ub_Click(object sender, System.EventArgs e)
		{
			ListBox ctl = (ListBox)((Button)sender).Tag;
			if(ctl.SelectedIndex!=-1&&ctl.SelectedIndex!=0){
				object s = ctl.SelectedItem;
				ctl.Items[ctl.SelectedIndex] = ctl.Items[ctl.SelectedIndex-1];
				ctl.Items[ctl.SelectedIndex-1] = s;
				ctl.SelectedIndex--;
			}
		}

		private void db_Click(object sender, System.EventArgs e)
		{
			ListBox ctl = (ListBox)((Button)sender).Tag;
			// Same as ub_Click but downward; the last entry cannot move.
			if(ctl.SelectedIndex!=-1&&ctl.SelectedIndex!=ctl.Items.Count-1){
				object s = ctl.SelectedItem;
				ctl.Items[ctl.SelectedIndex] = ctl.Items[ctl.SelectedIndex+1];
				ctl.Items[ctl.SelectedIndex+1] = s;
				ctl.SelectedIndex++;
			}
		}

		/// <summary>
		/// Pairs the raw data text, which saving writes back, with a display name that ToString
		/// returns.
		/// </summary>
		private class ListItem{
			private string txt;
			private string val;
			public string itemText{
				get{
					return txt;
				}
				set{
					txt = value;
				}
			}
			public string itemValue{
				get{
					return val;
				}
				set{
					val = value;
				}
			}
			public override string ToString(){
				return txt;
			}
		}

		private interface Map{
			ListItem GetMapItem(string text);
		}

		/// <summary>
		/// Returns null for any section without a map, and the list then shows raw strings.
		/// </summary>
		private Map GetMap(string section){
			if(section.Equals("IPL_Order")){
				return new IPLOrderMap();
			}
			if(section.Equals("Controller_Order")){
				return new ControllerOrderMap(allbds);
			}
			return null;
		}

		private class IPLOrderMap:Map{
			public ListItem GetMapItem(string text){
				ListItem li = new ListItem();
				li.itemValue = text;
				// Matches are exact, including the trailing space; any other text is shown as it
				// is.
				if(text.Equals("00 ")){
					li.itemText = "CD";
				} else if (text.Equals("01 ")){
					li.itemText = "Floppy";
				} else if (text.Equals("02 ")){
					li.itemText = "Hard Disk";
				} else if(text.Equals("03 ")){
					li.itemText = "USB/PXE **";
				} else if(text.Equals("04 ")){
					li.itemText = "PXE/<end> **";
				} else if(text.Equals("ff ")){
					li.itemText = "<end>";
				} else {
					li.itemText = text;
				}
				return li;
			}
		}

		private class ControllerOrderMap:Map{
			private XmlDocument allboards;
			public ControllerOrderMap(XmlDocument allbds){
				allboards = allbds;
			}
			public ListItem GetMapItem(string text){
				ListItem li = new ListItem();
				li.itemText = text;
				li.itemValue = text;
				if(text.Equals("0e 11 ff ff ")) {
					li.itemText = "Embedded ATA Controller";
					return li;
				}
				// Finds a PCI dev whose id characters 9 to 16 equal the entry with spaces removed,
				// a-f compared case-insensitively: "0a 1b 2c 3d " matches "0A1B2C3D" there; with
				// no match the raw text stays.
				XmlNode node = allboards.SelectSingleNode(
					"/SSBoardList/PCI/dev[translate(substring(@id,9,8), 'abcdef', 'ABCDEF') = translate('"+text+" ','abcdef ','ABCDEF')]/name/text()");
				if(node!=null){
					li.itemText = node.Value;
				}
				return li;
			}
		}
	}
}
