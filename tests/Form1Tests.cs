/*
 * Tests a Windows Forms editor by calling its private loading, saving, list-moving and menu
 * handlers and reading back the controls and fields they leave. Started loads the two
 * configuration files. Opened adds the sample data file on top of that, and three of the five
 * tests build on it. Section finds the control built for a named section in the form's controlmap
 * table. Click feeds a list to the up and down handlers. The exit test runs a real message loop,
 * with a timer as a guard.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace ConrepEditor.Tests
{
	// Form1 is driven the way Main and the File menu drive it; its private members are reached by
	// reflection. The shipped conrep.xml and allboards.xml are read from the build output.
	public class Form1Tests
	{
		static object Call(Form1 f, string name, params object[] args){
			try{
				return typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);
			} catch(TargetInvocationException e){
				// Reflection wraps what the invoked method throws; rethrowing the inner exception
				// lets a test see the real failure type.
				throw e.InnerException;
			}
		}

		static T Field<T>(Form1 f, string name){
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
		}

		static Form1 Started(){
			// Test runners may start in another directory, so this makes the relative names
			// conrep.xml, allboards.xml and sample.dat resolve in the build output.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			Form1 f = new Form1();
			// The cast requires LoadConfigFiles to return a bool; a false result stops the test
			// here.
			Assert.True((bool)Call(f, "LoadConfigFiles", "conrep.xml", "allboards.xml"));
			return f;
		}

		static Form1 Opened(){
			Form1 f = Started();
			Call(f, "LoadConrepXML", "sample.dat");
			return f;
		}

		static Control Section(Form1 f, string name){
			// The Hashtable indexer gives null for a name with no control, which the Assert.Null
			// checks below rely on.
			return (Control)Field<Hashtable>(f, "controlmap")[name];
		}

		static string[] Items(ListBox lb){
			string[] s = new string[lb.Items.Count];
			for(int i = 0; i < s.Length; i++)
				s[i] = lb.Items[i].ToString();
			return s;
		}

		static void Click(Form1 f, string handler, ListBox lb){
			// A new Button stands in as the sender, and its Tag carries the ListBox the handler is
			// to act on.
			Button b = new Button();
			b.Tag = lb;
			Call(f, handler, b, EventArgs.Empty);
		}

		[Fact]
		public void StartLoadsShippedConfiguration(){
			Form1 f = Started();
			Assert.NotNull(Field<XmlDocument>(f, "config").SelectSingleNode("/Conrep/Section[@name='IPL_Order']"));
			Assert.NotNull(Field<XmlDocument>(f, "allbds").SelectSingleNode("/SSBoardList/PCI/dev"));
		}

		[Fact]
		public void OpenShowsOneControlPerDescribedSectionInTwoColumns(){
			Form1 f = Opened();
			Assert.Equal("Off", ((ComboBox)Section(f, "NumLock_at_Boot")).SelectedItem);
			Assert.Equal(new[]{"CD", "Floppy", "Hard Disk", "USB/PXE **"}, Items((ListBox)Section(f, "IPL_Order")));
			Assert.Equal(new[]{"Integrated RAID Controller", "Dual Channel SCSI Controller", "Embedded ATA Controller"},
				Items((ListBox)Section(f, "Controller_Order")));
			// The Asset_Tag section is a container whose second child is the text box holding the
			// value.
			TextBox tag = (TextBox)Section(f, "Asset_Tag").Controls[1];
			Assert.Equal("ASSET-0001", tag.Text);
			Assert.Equal(14, tag.MaxLength);
			Panel contact = (Panel)Section(f, "Service_Contact");
			Assert.Equal(3, contact.Controls.Count);
			// The third control of Service_Contact is the one the save test writes back as Line1.
			Assert.Equal(20, ((TextBox)contact.Controls[2]).MaxLength);
			Assert.False(Section(f, "Admin_Password").Enabled);
			Assert.Equal("EMPTY_DELETE", Section(f, "Admin_Password").Text);
			Assert.False(Section(f, "System_Serial").Enabled);
			// Fan_Policy gets no control, yet the save test shows its value Quiet is still written
			// out.
			Assert.Null(Section(f, "Fan_Policy"));
			Panel panel = Field<Panel>(f, "panel1");
			// With seven controls in two columns, the first two sit side by side at x 5 and 325,
			// and the third starts a new row below the first.
			Assert.Equal(7, panel.Controls.Count);
			Assert.Equal(new System.Drawing.Point(5, 0), panel.Controls[0].Location);
			Assert.Equal(new System.Drawing.Point(325, 0), panel.Controls[1].Location);
			Assert.Equal(5, panel.Controls[2].Location.X);
			Assert.True(panel.Controls[2].Location.Y > panel.Controls[0].Height);

			// A second file replaces the first, and its layout starts again at the top left.
			Call(f, "LoadConrepXML", "sample.dat");
			// Seven rather than fourteen shows the panel was emptied before being rebuilt.
			Assert.Equal(7, panel.Controls.Count);
			Assert.Equal(new System.Drawing.Point(5, 0), panel.Controls[0].Location);

			// Sections with no value open too; only the drop-down keeps a control, with nothing selected.
			string empty = Path.GetTempFileName();
			// Each section here has no value.
			File.WriteAllText(empty, "<Conrep><Section name='NumLock_at_Boot'/><Section name='Asset_Tag'/><Section name='System_Serial'/></Conrep>");
			Call(f, "LoadConrepXML", empty);
			File.Delete(empty);
			Assert.Equal(-1, ((ComboBox)Section(f, "NumLock_at_Boot")).SelectedIndex);
			Assert.Null(Section(f, "Asset_Tag"));
			Assert.Null(Section(f, "System_Serial"));
		}

		[Fact]
		public void UpAndDownMoveTheSelectedItemWithinTheList(){
			Form1 f = Opened();
			ListBox lb = (ListBox)Section(f, "IPL_Order");
			// No item is selected yet, so neither click changes the order.
			Click(f, "ub_Click", lb);
			Click(f, "db_Click", lb);
			Assert.Equal(new[]{"CD", "Floppy", "Hard Disk", "USB/PXE **"}, Items(lb));
			lb.SelectedIndex = 1;
			Click(f, "ub_Click", lb);
			Assert.Equal(new[]{"Floppy", "CD", "Hard Disk", "USB/PXE **"}, Items(lb));
			Assert.Equal(0, lb.SelectedIndex);
			// Up on the first item and, further down, Down on the last item change nothing.
			Click(f, "ub_Click", lb);
			Assert.Equal("Floppy", lb.Items[0].ToString());
			Click(f, "db_Click", lb);
			Assert.Equal(new[]{"CD", "Floppy", "Hard Disk", "USB/PXE **"}, Items(lb));
			Assert.Equal(1, lb.SelectedIndex);
			lb.SelectedIndex = 3;
			Click(f, "db_Click", lb);
			Assert.Equal("USB/PXE **", lb.Items[3].ToString());
			Assert.Equal(3, lb.SelectedIndex);
		}

		[Fact]
		public void SaveAsWritesTheEditsAndRenumbersMovedListItems(){
			// Before any file is opened there is nothing to save.
			string none = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
			Call(Started(), "SaveConrepXML", none);
			Assert.False(File.Exists(none));

			Form1 f = Opened();
			((TextBox)Section(f, "Asset_Tag").Controls[1]).Text = "NEW-TAG";
			((ComboBox)Section(f, "NumLock_at_Boot")).SelectedItem = "On";
			Section(f, "Service_Contact").Controls[2].Text = "Room 9";
			ListBox lb = (ListBox)Section(f, "Controller_Order");
			// Two ups move the third item to the top. The save must then number the ControllerN
			// and SlotN pairs 0, 1, 2 in this new order.
			lb.SelectedIndex = 2;
			Click(f, "ub_Click", lb);
			Click(f, "ub_Click", lb);
			string file = Path.GetTempFileName();
			Call(f, "SaveConrepXML", file);
			XmlDocument saved = new XmlDocument();
			saved.Load(file);
			File.Delete(file);
			Assert.Equal("NEW-TAG", saved.SelectSingleNode("/Conrep/Section[@name='Asset_Tag']").InnerText);
			Assert.Equal("On", saved.SelectSingleNode("/Conrep/Section[@name='NumLock_at_Boot']").InnerText);
			Assert.Equal("Room 9", saved.SelectSingleNode("/Conrep/Section[@name='Service_Contact']/Line1").InnerText);
			Assert.Equal("EMPTY_DELETE", saved.SelectSingleNode("/Conrep/Section[@name='Admin_Password']").InnerText);
			string order = "";
			foreach(XmlNode n in saved.SelectSingleNode("/Conrep/Section[@name='Controller_Order']").ChildNodes)
				order += n.Name + "=" + n.InnerText + ";";
			Assert.Equal("Controller0=0e 11 ff ff ;Slot0=00 ;Controller1=0e 11 b0 60 ;Slot1=01 ;"
				+ "Controller2=0e 11 40 70 ;Slot2=02 ;", order);
			Assert.Equal("Quiet", saved.SelectSingleNode("/Conrep/Section[@name='Fan_Policy']").InnerText);
			Assert.Equal("conrep", saved.DocumentElement.GetAttribute("originator"));
		}

		[Fact]
		public void ExitEndsTheRunningProgram(){
			Form1 f = Started();
			bool timedout = false;
			// A Windows Forms timer ticks on the UI thread, so it can close the form itself.
			Timer guard = new Timer();
			guard.Interval = 10000;
			// If the exit handler fails to end the loop, this closes the form after ten seconds,
			// so Application.Run returns and the test fails instead of hanging.
			guard.Tick += delegate { timedout = true; guard.Stop(); f.Close(); };
			// The handler is called from Shown so that the message loop it has to end is already
			// running.
			f.Shown += delegate { guard.Start(); Call(f, "menuItem5_Click", f, EventArgs.Empty); };
			Application.Run(f);
			// Stopping the guard keeps it from firing after the test.
			guard.Stop();
			Assert.False(timedout);
		}
	}
}
