/*
 * Shows the pages of a selector model as a row or column of toggle buttons, one button for each
 * visible page, and writes the clicked page back into the model. Portal, listener and model calls
 * are forwarded to a SelectorCore, whose reconfigure hooks call back into this control.
 * reconfigure rebuilds the whole strip from the model: it sorts the pages, reuses or creates a
 * CheckBox and ToolTip pair for each visible page, and removes any pairs left over.
 * reconfigureSingle refreshes only the buttons tagged with one page. Button events set the model's
 * selected page and each page's highlighted flag.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using lornevia.core;
using lornevia.data.model;
using lornevia.application.core.utilities;
using Tuple = lornevia.application.core.utilities.Tuple;
namespace lornevia.application.ui.pageselector
{
	public partial class PageSelectorCLR : System.Windows.Forms.UserControl, Portal, Actor, Viewable
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		public PageSelectorCLR()
		{
			// Required for Visual Studio Windows Form Designer support
			this.InitializeComponent();
			// This control is passed both as the enclosing instance that receives the reconfigure
			// callbacks and as the portal handed to the PageSelector base.
			core = new PageSelectorCLR.SelectorCore(this, this);
			buttons = new java.util.ArrayList();
		}

		private readonly PageSelector core;
		/// <summary>
		/// Holds one Tuple of (CheckBox, ToolTip) for each visible page, in sorted display order,
		/// so a pair's index here is its button's position in the strip.
		/// </summary>
		private java.util.ArrayList buttons;


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);

			// Button sizes follow this control's Width or Height, so every resize rebuilds the
			// layout.
			this.reconfigure();
		}

		public virtual java.util.Iterator ports()
		{
			return this.core.ports();
		}

		public virtual Port port(String name)
		{
			return this.core.port(name);
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return this.core.containsPort(role);
		}

		public virtual void clear()
		{
			this.core.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			this.core.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}

		public virtual DataSet getModel()
		{
			return this.core.getModel();
		}

		public virtual void setModel(DataSet model)
		{
			this.core.setModel(model);
		}




		protected internal virtual void reconfigure()
		{
			// Without a model there is nothing to lay out, and the existing buttons are left as
			// they are.
			if (this.getModel() == null) {return;}
			int count = 0;

			/* Update BackColor */
			SequenceAttribute pages = (SequenceAttribute)this.getModel().get(PageSelector.Model.page);
			int[] color = null;

			/* Suspend updating UI */
			this.SuspendLayout();

			// The background attribute is read as an int array. A missing attribute, or an array
			// whose length is not three, falls back to the system control color. For example,
			// {255, 128, 0} sets the back color from those three values, each cast to byte.
			if (this.getModel().contains(PageSelector.Model.background))
			{
				DataAttribute attr = this.getModel().get(PageSelector.Model.background);
				color = (int[])attr.toArray(new int[0]);
			}

			if (color != null && color.Length == 3)
			{
				/* Enumerate colors */
				this.BackColor = System.Drawing.Color.FromArgb((byte)color[0], (byte)color[1], (byte)color[2]);
			}
			else
			{
				this.BackColor = System.Drawing.SystemColors.Control;
			}

			/* Process pages */
			if (pages != null)
			{
				/* Create and sort sort list */
				ArrayList sorted = new ArrayList();

				for (int i = 0; i < pages.size(); i++)
				{
					sorted.Add(pages.get(i));
				}

				// Pages are ordered by the integer at tag 1074221057, which is 0 for pages that
				// lack it, so button order does not depend on where a page sits in the sequence.
				sorted.Sort(new PageSelectorCLR.PageComparer(this));

				/* Copy config into buttons */
				for (System.Collections.IEnumerator i = sorted.GetEnumerator(); i.MoveNext(); )
				{
					DataSet item = (DataSet)i.Current;

					// A page is shown unless its visible attribute is present and not 1, because
					// the default here is 1. Hidden pages take no slot, so count only advances for
					// pages that are shown.
					if (item.getIntAt(PageSelector.Model.Page.visible, 0, 1) == 1)
					{
						CheckBox button;
						ToolTip tip;

						// Buttons are reused by position: the count-th existing pair is
						// reconfigured, and a new pair is created only when the list is too short.
						// Event handlers are wired only when a button is created, so a reused
						// button is not subscribed twice.
						if (count >= this.buttons.size())
						{
							button = new CheckBox();
							tip = new ToolTip();

							/* Configure */
							this.buttons.add(new Tuple(button, tip));

							/* Set event handler */
							button.CheckedChanged += new System.EventHandler(this.button_CheckedChanged);
							button.MouseEnter += new System.EventHandler(this.button_MouseEnter);
							button.MouseLeave += new System.EventHandler(this.button_MouseLeave);

							/* Default visual settings */
							button.Appearance = Appearance.Button;

							/* Add to control collection */
							this.Controls.Add(button);
						}
						else
						{
							Tuple tuple = (Tuple)this.buttons.get(count);

							button = (CheckBox)tuple.getFirst();
							tip = (ToolTip)tuple.getSecond();
						}

						/* Associate button with dataset */
						button.Tag = item;

						/* Configure button */
						this.UpdateButton(button, tip, count);

						count++;
					}
				}
			}

			/* Remove excess buttons */
			while (this.buttons.size() > count)
			{
				// Leftover pairs are removed from the end. If five buttons existed and three pages
				// are visible, indexes 4 and 3 are released and indexes 0 to 2 stay in use.
				Tuple tuple = (Tuple)this.buttons.get(this.buttons.size() - 1);

				CheckBox button = (CheckBox)tuple.getFirst();
				ToolTip tip = (ToolTip)tuple.getSecond();

				tip.RemoveAll();
				button.Dispose();

				this.buttons.remove(this.buttons.size() - 1);
			}

			/* Resume updating UI */
			this.ResumeLayout();
		}

		protected internal virtual void reconfigureSingle(DataSet page)
		{
			for (int i = 0; i < this.buttons.size(); i++)
			{
				Tuple tuple = (Tuple)this.buttons.get(i);

				CheckBox button = (CheckBox)tuple.getFirst();
				ToolTip tip = (ToolTip)tuple.getSecond();

				// Pages are matched by reference, and the button keeps its index i, so its
				// position in the strip does not change.
				if (page == (DataSet)button.Tag)
				{
					this.UpdateButton(button, tip, i);
				}
			}
		}

		/// <summary>
		/// Sorts page data sets in ascending order of one integer attribute. Equal values compare
		/// as 0, so their relative order is left to ArrayList.Sort.
		/// </summary>
		private class PageComparer : IComparer
		{
			public virtual int Compare(Object o1, Object o2)
			{
				int p1 = ((DataSet)o1).getIntAt(1074221057, 0, 0);
				int p2 = ((DataSet)o2).getIntAt(1074221057, 0, 0);

				return (p1 < p2) ? - 1: ((p1 > p2) ? + 1: 0);
			}

			public PageComparer(PageSelectorCLR enclosing)
			{
				if (enclosing == null)
				{
					throw new System.NullReferenceException();
				}
				else
				{
					this.enclosingInstance = enclosing;
				}
			}
			private PageSelectorCLR enclosingInstance;
		}

		private void UpdateButton(CheckBox button, ToolTip toolTip, int position)
		{
			// Because this constant is true, Enabled ends up as the negation of the page's
			// disabled flag.
			const bool DISABLED_IS_VISIBLE = true;

			DataSet page = (DataSet)button.Tag;

			if (page != null)
			{
				/* Get page properties */
				bool selected = (page.getIntAt(PageSelector.Model.Page.selected, 0, 0) == 1) ? true : false;
				bool highlighted = (page.getIntAt(PageSelector.Model.Page.highlighted, 0, 0) == 1) ? true : false;
				bool disabled = (page.getIntAt(PageSelector.Model.Page.disabled, 0, 0) == 1) ? true : false;

				// Image names default to the empty string, which the image choice below treats as
				// no image for that state.
				String normal = page.getStringAt(PageSelector.Model.Page.normalImage, 0, "");
				String sel = page.getStringAt(PageSelector.Model.Page.selectedImage, 0, "");
				String highlight = page.getStringAt(PageSelector.Model.Page.highlightedImage, 0, "");
				String disable = page.getStringAt(PageSelector.Model.Page.disabledImage, 0, "");

				/* Get size properties */
				bool horizontal = getModel().getStringAt(PageSelector.Model.orientation, 0, "vertical").Equals("horizontal");
				// The model's width and height default to 96 and 48, and only the one along the
				// orientation is used. The other side follows this control's size, falling back to
				// 96 or 48 when that size is zero or less. For example, horizontal with width 96
				// and position 2 puts the button at x = 192, y = 0.
				int width = getModel().getIntAt(PageSelector.Model.width, 0, 96);
				int height = getModel().getIntAt(PageSelector.Model.height, 0, 48);

				/* Configure button */
				if (horizontal)
				{
					/* Configure position and size */
					button.Location = new System.Drawing.Point(position * width, 0);
					button.Size = new System.Drawing.Size(width, this.Height <= 0 ? 48 : this.Height);
				}
				else
				{
					/* Configure position and size */
					button.Location = new System.Drawing.Point(0, position * height);
					button.Size = new System.Drawing.Size(this.Width <= 0 ? 96 : this.Width, height);
				}

				/* Configure text */
				button.Text = page.getStringAt(PageSelector.Model.Page.text, 0, "");

				/* Configure state */
				button.Enabled = disabled == !DISABLED_IS_VISIBLE;
				// In Windows Forms, changing Checked raises CheckedChanged, so a page that becomes
				// selected here also passes through button_CheckedChanged.
				button.Checked = selected;

				/* Configure image */
				if (selected && sel != "")
				{
					// Images are chosen by priority: selected, then disabled, then highlighted,
					// then normal, each only when its name is non-empty. When none applies, null
					// is passed to clear the image.
					this.ButtonSetImage(button, sel);
				}
				else if (disabled && disable != "")
				{
					this.ButtonSetImage(button, disable);
				}
				else if (highlighted && highlight != "")
				{
					this.ButtonSetImage(button, highlight);
				}
				else if (normal != "")
				{
					this.ButtonSetImage(button, normal);
				}
				else
				{
					this.ButtonSetImage(button, null);
				}

				/* Configure tooltip */
				toolTip.SetToolTip(button, page.getStringAt(PageSelector.Model.Page.toolTip, 0, ""));
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			/* Visual Studio Component Designer manages this */
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Name = "PageSelectorCLR";
		}

		
		private void button_CheckedChanged(Object sender, System.EventArgs e)
		{
			System.Windows.Forms.CheckBox button = (System.Windows.Forms.CheckBox) sender;
			DataSet page = (DataSet) (button.Tag);

			if ((page != null) && button.Checked)
			{
				// Only a button becoming checked writes to the model; unchecking leaves
				// selectedPage alone. The value written is the page's string at tag 1074221056, or
				// empty if the page lacks it.
				this.getModel().setAt(PageSelector.Model.selectedPage, 0, page.getStringAt(1074221056, 0, ""));
			}
		}

		private void button_MouseEnter(Object sender, System.EventArgs e)
		{
			System.Windows.Forms.CheckBox button = (System.Windows.Forms.CheckBox) sender;
			DataSet page = (DataSet) (button.Tag);

			// Hover state is stored on the page data set, not on the button, and UpdateButton
			// reads it from there when it picks the highlighted image.
			page.setAt(PageSelector.Model.Page.highlighted, 0, 1);
		}

		private void button_MouseLeave(Object sender, System.EventArgs e)
		{
			System.Windows.Forms.CheckBox button = (System.Windows.Forms.CheckBox) sender;
			DataSet page = (DataSet) (button.Tag);

			page.setAt(PageSelector.Model.Page.highlighted, 0, 0);
		}

		public new virtual Object MemberwiseClone()
		{
			return base.MemberwiseClone();
		}


		/* Inner classes -------------------------------------------------------
		 */
		public class SelectorCore : PageSelector
		{
			/*
			 * forwards API changes
			 */

			public override void reconfigure()
			{
				// Forwards the base class's reconfigure calls to the enclosing control, which
				// holds the buttons.
				this.enclosingInstance.reconfigure();
			}

			public override void reconfigureSingle(DataSet page)
			{
				this.enclosingInstance.reconfigureSingle(page);
			}

			public SelectorCore(PageSelectorCLR enclosingInstance, Portal portal) : base(portal)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private PageSelectorCLR enclosingInstance;
		}
	}
}
