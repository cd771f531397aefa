/*
 * Provides a Windows Forms control that shows which license keys are installed at a file or folder
 * location, installs new keys from pasted text or a file, and builds a mail request that lists
 * this machine's network adapter codes. Three panels (status, install, help) are switched by
 * toggle buttons through updatePanel, which refreshes the feature list through updateStatus and
 * the adapter text through updateHelp. Features are read lazily into a cached list by getFeatures
 * and merged with the required features given to the constructor; the cache is cleared whenever
 * the location changes, refresh is pressed or keys are installed. Adapters are cached the same way
 * and filled through a modal search dialog that calls back into initializeAdapters, which queries
 * the WMI network adapter configurations. Key parsing and validation go through the static
 * LicenseElm methods, and all display text comes from one shared, lazily created resource manager.
 */
using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Text;
using System.Management;
using System.Diagnostics;
using System.Windows.Forms;

using lornevia.imaging;
#pragma warning disable RECS0165

namespace lornevia.util
{
	public partial class LicenseElmUi : UserControl, LicenseElm.Reporter
	{
        /// <summary>
        /// Child controls created in InitializeComponent; each is null until that method has run,
        /// so no member may touch them earlier.
        /// </summary>
        private System.Windows.Forms.PictureBox licensePictureBox;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel installPanel;
        private System.Windows.Forms.Panel statusPanel;
        private System.Windows.Forms.TextBox locationText;
        private System.Windows.Forms.Button requestButton;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.TextBox licenseTextBox;
        /// <summary>
        /// Columns in order are feature, version, required, type, expires and code; updateStatus
        /// writes SubItems 1 to 5 by these positions, so reordering columns breaks it.
        /// </summary>
        private System.Windows.Forms.ListView licenseListView;
        private System.Windows.Forms.ColumnHeader featureHeader;
        private System.Windows.Forms.ColumnHeader versionHeader;
        private System.Windows.Forms.ColumnHeader expiresHeader;
        private System.Windows.Forms.ColumnHeader requiredHeader;
        private System.Windows.Forms.Button browseFileButton;
        private System.Windows.Forms.Label locationLabel;
        private System.Windows.Forms.TextBox installText;
        private System.Windows.Forms.Button installButton;
        /// <summary>
        /// Image 0 is the picture the parameterless constructor puts in licensePictureBox.
        /// </summary>
        private System.Windows.Forms.ImageList defaultLicenseImages;
        private System.Windows.Forms.Panel helpPanel;
        private System.Windows.Forms.TextBox helpText;
        private System.Windows.Forms.Button browseFolderButton;
        private System.Windows.Forms.FlowLayoutPanel navigationFlowLayoutPanel;
        private System.Windows.Forms.Panel locationPanel;
        /// <summary>
        /// The three toggle check boxes are drawn as buttons and share one CheckedChanged handler,
        /// which finds the panel to show through their Tag.
        /// </summary>
        private System.Windows.Forms.CheckBox statusCheckBox;
        private System.Windows.Forms.CheckBox licenseCheckBox;
        private System.Windows.Forms.CheckBox helpCheckBox;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.ColumnHeader typeHeader;
        private System.Windows.Forms.ColumnHeader codeHeader;
        private System.Windows.Forms.Button okButton;
        /// <summary>
        /// Container owning designer components such as the image list; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Adapter rows are a left-aligned 3-wide number, a left-aligned 14-wide code, then the
        /// description, e.g. "1.  001A2B3C4D5E  Ethernet".
        /// </summary>
        private const String ADAPTER_FORMAT = "{0,-3} {1,-14} {2}";
        /// <summary>
        /// The three prefixes are compared against lower-cased text, so they must stay lower case
        /// to ever match.
        /// </summary>
        private const String XML_PREFIX = "<?xml";
        /// <summary>
        /// Text with this prefix is handed to LicenseElm.getKeysFromBat instead of being parsed in
        /// this class.
        /// </summary>
        private const String BAT_PREFIX = "echo";
        /// <summary>
        /// Lower-cased form of the header line written by writeKeysToElm, so reading matches it
        /// regardless of case.
        /// </summary>
        private const String ELM_PREFIX = "!<elan-license-manager-key>";

        /// <summary>
        /// Shared empty result, so both key parsers return an empty array instead of null; the
        /// parameterless constructor also passes it as an empty required list.
        /// </summary>
        private static readonly String[] EMPTY_STRING_ARRAY = new String[] {};
        /// <summary>
        /// Light red, used for required features that are missing or expired.
        /// </summary>
        private static readonly Color ERROR_BACK_COLOUR = Color.FromArgb(0xff, 0x80, 0x80);
        /// <summary>
        /// Light yellow, used for optional features that are missing and for keys that are expired
        /// or near expiry.
        /// </summary>
        private static readonly Color WARNING_BACK_COLOUR = Color.FromArgb(0xff, 0xff, 0x80);
        /// <summary>
        /// Marks a required feature whose key has not been read, so its days remaining are not
        /// known.
        /// </summary>
        private const int UNKNOWN_DAYS_REMAINING = System.Int32.MinValue;

        /// <summary>
        /// Panel currently shown; updateStatus, updateLocation and updateHelp each work only while
        /// it is their own panel, and it stays null until the constructor's first updatePanel call.
        /// </summary>
        private System.Windows.Forms.Panel panel;
		/// <summary>
		/// Mail target for the request button; an empty value hides that button.
		/// </summary>
		private System.String address;
        private System.String subject;
        /// <summary>
        /// Mail body template; each "%sc%" in it is replaced with the adapter list by expandBody.
        /// </summary>
        private System.String body;
		/// <summary>
		/// Semicolon-separated texts; during the first search pass, adapters whose description
		/// contains any of them are skipped.
		/// </summary>
		private System.String filters;
		/// <summary>
		/// One of the four BrowseOptions instances, compared by reference to choose which browse
		/// buttons show and how the location row is laid out.
		/// </summary>
		private BrowseOptions browse;

        /// <summary>
        /// Filled lazily by initializeAdapters; an empty list means the search has not run or found
        /// nothing, and either way triggers a new search.
        /// </summary>
        private System.Collections.Generic.List<Adapter> adapters;
        /// <summary>
        /// Placeholder features built by setRequired; each carries UNKNOWN_DAYS_REMAINING and type
        /// Unknown until a key with the same name and version replaces its row.
        /// </summary>
        private System.Collections.Generic.List<Feature> required;
        /// <summary>
        /// Cache of features read from the location; clearing it forces a re-read on the next
        /// updateStatus.
        /// </summary>
        private System.Collections.Generic.List<Feature> features;

		/// <summary>
		/// Warning limit in days, read by updateStatus.
		/// </summary>
		private System.Int32 threshold;
		/// <summary>
		/// Holds the file path or text accepted in DragEnter until DragDrop consumes it.
		/// </summary>
		private System.String drop;
        /// <summary>
        /// Uses a fixed-width font, so the padded ADAPTER_FORMAT columns line up.
        /// </summary>
        private System.Windows.Forms.TextBox adapterText;

        private ToolTip tooltip;

        /// <summary>
        /// Static, so it is shared by every instance; it is set only after a successful load, which
        /// lets the next constructed control try again after a failure.
        /// </summary>
        private static Boolean libraryLoaded = false;
        /// <summary>
        /// Single-slot array so the lazily created manager can be locked on and filled in place.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[ 1 ];

        /// <summary>
        /// Defaults: location from defaultLocation, adapter descriptions containing "1394",
        /// "firewire" or "virtual" skipped, both browse buttons, a fixed mail address, resource
        /// texts for subject, body and help, no required features, a warning threshold of 10 days
        /// and no OK button.
        /// </summary>
        public LicenseElmUi()
            : this(null, defaultLocation(), "1394;firewire;virtual", BrowseOptions.Both, "oem-license@vendor.example",
                    getStringResource("Subject"), getStringResource("Body"), getStringResource("Help"), EMPTY_STRING_ARRAY, 10, false)
        {
            // Overrides the null picture passed by the chained constructor with the built-in
            // image.
            setImage(defaultLicenseImages.Images[0]);
        }

        /// <summary>
        /// picture must be a Stream or null; required entries follow the "name,version,required"
        /// form parsed by setRequired; threshold is in days.
        /// </summary>
        public LicenseElmUi(System.Object picture, System.String location, System.String filters, BrowseOptions browse, System.String address,
            System.String subject, System.String body, System.String help, System.String[] required, 
            int threshold, bool showok)
        {
            // Must run before any setter, since every setter below writes to designer-created
            // controls.
            InitializeComponent();
            // A failure to load the native library is only logged, so construction continues
            // without it.
            loadLibrary();

            // Cleared here so that updatePanel, not a leftover value, decides which panel is first
            // shown.
            panel = null;
            adapters = new System.Collections.Generic.List<Adapter>();
            // Must exist before setLocation runs, because setting the location text fires
            // TextChanged, whose handler clears this list.
            features = new System.Collections.Generic.List<Feature>();
            drop = null;

            // Tooltip texts come from the string resources, so they follow the resource manager's
            // locale.
            setupToolTips();

            // Set before the first updateStatus so every fill of the list is sorted.
            this.licenseListView.ListViewItemSorter = new LicenseListViewItemSorter();

            // Fill docking lets each panel take all of mainPanel; only updatePanel's Visible flags
            // decide which one is seen.
            statusPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            installPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            helpPanel.Dock = System.Windows.Forms.DockStyle.Fill;

            // Each toggle button carries its panel in Tag; checkBox_CheckedChanged relies on that
            // to switch panels.
            statusCheckBox.Tag = statusPanel;
            licenseCheckBox.Tag = installPanel;
            helpCheckBox.Tag = helpPanel;

            // Runs before the setters so that panel, which updateStatus and updateLocation test,
            // is already set; the adapter and feature lists must also exist by now.
            updatePanel(statusPanel);
            // Only a Stream or null is accepted; anything else throws before any image work.
            if (picture != null && !(picture is System.IO.Stream))
            {
                // Raised before the stream is read, so no Image is created for an invalid
                // argument.
                throw new java.lang.IllegalArgumentException("LicenseElmUi: picture must be a Stream object.");
            }
            // The stream is read here only; this control never closes it, so it stays with the
            // caller.
            Image p = picture != null ? Image.FromStream((System.IO.Stream)picture) : null;
            // A null picture clears the image loaded from the resources; the parameterless
            // constructor then puts the built-in image back.
            setImage(p);
            // The location must be set before filters, browse and required, since those setters
            // may lay out or refill the status panel, which reads locationText.
            setLocation(location);
            setFilters(filters);
            setBrowse(browse);
            setAddress(address);
            setSubject(subject);
            setBody(body);
            setHelp(help);
            setRequired(required);
            setThreshold(threshold);
            // Called last, after every setter that may refresh the panels.
            setShowOK(showok);
        }

        /// <summary>
        /// Null leaves the picture box empty.
        /// </summary>
        public virtual void setImage(Image picture)
        {
            this.licensePictureBox.Image = picture;
        }

        /// <summary>
        /// Throws java.lang.IllegalArgumentException for null or empty input and leaves the current
        /// location unchanged.
        /// </summary>
        public virtual void setLocation(System.String location)
        {
            if (System.String.IsNullOrEmpty(location))
            {
                throw new java.lang.IllegalArgumentException("LicenseElmUi.setLocation: location may not be null or empty.");
            }
            // Stored as a full path; relative input resolves against the current directory.
            // Changing the text raises TextChanged, which clears the feature cache.
            this.locationText.Text = System.IO.Path.GetFullPath(location);
        }

        /// <summary>
        /// Filters only affect the next adapter search; adapters already shown elsewhere are not
        /// filtered again.
        /// </summary>
        public virtual void setFilters(System.String filters)
        {
            // Null becomes an empty filter list, which excludes no adapter.
            this.filters = !System.String.IsNullOrEmpty(filters) ? filters : "";
            if (adapters != null)
            {
                // Changing filters drops the found adapters so the next request searches again
                // with the new filters. The null test covers the call made before the list would
                // exist.
                adapters.Clear();
            }
            // If the help panel is showing, this rebuilds its text at once, and because the
            // adapter list was just cleared, that opens the search dialog.
            updateHelp();
        }

        /// <summary>
        /// Visibility, editability and layout are all derived from the same stored value, so
        /// changing browse later updates all three together.
        /// </summary>
        public virtual void setBrowse(BrowseOptions browse)
        {
            this.browse = browse;
            browseFileButton.Visible = browse == BrowseOptions.File || browse == BrowseOptions.Both;
            browseFolderButton.Visible = browse == BrowseOptions.Folder || browse == BrowseOptions.Both;
            // With None the user cannot type a location; only setLocation or the constructor can
            // change it.
            locationText.ReadOnly = (browse == BrowseOptions.None);
            // Re-lays out the location row so the text box grows into the space of hidden browse
            // buttons.
            updateLocation();
        }

        public virtual void setAddress(System.String address)
        {
            // Stored as given; requestButton_Click places it straight after "mailto:".
            this.address = address;
            // With no address there is no mail target, so the request button is hidden.
            requestButton.Visible = !System.String.IsNullOrEmpty(this.address);
        }

        public virtual void setSubject(System.String subject)
        {
            // Used as is in the mailto URL built by requestButton_Click.
            this.subject = subject;
        }

        /// <summary>
        /// Expanded on each request by expandBody, so changes take effect on the next click.
        /// </summary>
        public virtual void setBody(System.String body)
        {
            this.body = body;
        }

        public virtual void setHelp(System.String help)
        {
            // Null is shown as empty text rather than rejected.
            helpText.Text = help != null ? help : "";
            // The help toggle is shown only when there is help text to show.
            helpCheckBox.Visible = !System.String.IsNullOrEmpty(help);
        }

        /// <summary>
        /// Each entry is "name,version,required", e.g. "Viewer, 2.0, true"; only "true" in any case
        /// makes the feature required, any other value makes it optional. An entry with fewer than
        /// three comma parts throws.
        /// </summary>
        public virtual void setRequired(System.String[] featureNames)
        {
            // Replaced rather than appended to, so each call defines the whole required list.
            this.required = new System.Collections.Generic.List<Feature>();
            if (featureNames != null)
            {
                for (int i = 0; i < featureNames.Length; i++)
                {
                    // Only the first three parts are used; the version is later compared exactly,
                    // so "2.0" here does not match a key whose version text is "2.00".
                    System.String[] bits = StringUtil.split(featureNames[i], ",");
                    required.Add(new Feature(bits[0].Trim(), bits[1].Trim(),
                        bits[2].Trim().ToLower().Equals("true") ? FeatureRequired.Yes : FeatureRequired.Optional,
                            FeatureType.Unknown, UNKNOWN_DAYS_REMAINING, ""));
                }
            }
            // Rebuilds the list so the required rows show at once if the status panel is visible.
            updateStatus();
        }

        /// <summary>
        /// Stored as given; no range is enforced.
        /// </summary>
        public virtual void setThreshold(int threshold)
        {
            // Days at or below which a non-permanent feature is shown as a warning; zero or less
            // turns those warnings off.
            this.threshold = threshold;
            // With the status panel showing, this recolours the rows at once using the new limit.
            updateStatus();
        }

        public virtual void setShowOK(bool showok)
        {
            // Only shows or hides the button; its click closes the enclosing form.
            this.okButton.Visible = showok;
        }

        /// <summary>
        /// Creates one ToolTip shared by all the listed controls.
        /// </summary>
        private void setupToolTips()
        {
            tooltip = new ToolTip();
            tooltip.SetToolTip(statusCheckBox, getStringResource("StatusCheckBoxToolTip"));
            tooltip.SetToolTip(licenseCheckBox, getStringResource("LicenseCheckBoxToolTip"));
            tooltip.SetToolTip(helpCheckBox, getStringResource("HelpCheckBoxToolTip"));
            tooltip.SetToolTip(requestButton, getStringResource("RequestButtonToolTip"));
            tooltip.SetToolTip(refreshButton, getStringResource("RefreshButtonToolTip"));
            tooltip.SetToolTip(browseFolderButton, getStringResource("BrowseFolderButtonToolTip"));
            tooltip.SetToolTip(browseFileButton, getStringResource("BrowseFileButtonToolTip"));
            tooltip.SetToolTip(locationText, getStringResource("LocationTextToolTip"));
            tooltip.SetToolTip(browseButton, getStringResource("BrowseButtonToolTip"));
            tooltip.SetToolTip(installButton, getStringResource("InstallButtonToolTip"));
        }

        /// <summary>
        /// Exactly one of the three panels is shown and its toggle checked. Checking a toggle
        /// raises CheckedChanged again, which calls back here with the same panel.
        /// </summary>
        private void updatePanel(Panel panel)
        {
            // Stored before the Visible and Checked updates, so the re-entrant call from
            // CheckedChanged sees the same panel.
            this.panel = panel;
            statusPanel.Visible = (panel == statusPanel);
            installPanel.Visible = (panel == installPanel);
            helpPanel.Visible = (panel == helpPanel);
            // Setting Checked to the value it already has raises no CheckedChanged, so the
            // re-entrant call changes nothing and the chain stops there.
            statusCheckBox.Checked = (panel == statusPanel);
            licenseCheckBox.Checked = (panel == installPanel);
            helpCheckBox.Checked = (panel == helpPanel);
            // Both refreshers are always called; each returns at once unless its own panel is the
            // one now shown.
            updateStatus();
            updateHelp();
        }

        /// <summary>
        /// The list is filled only once the control has a handle and the status panel is showing;
        /// OnLoad calls this again so the first fill still happens.
        /// </summary>
        private void updateStatus()
        {
            // Without a handle, the list and its colours are left untouched.
            if (IsHandleCreated)
            {
                if (panel == statusPanel)
                {
                    // Laid out before filling so the location box fits the buttons currently
                    // shown.
                    updateLocation();
                    // Rebuilt from scratch on each call, so rows never duplicate and colours from
                    // an earlier fill do not linger.
                    licenseListView.Items.Clear();

                    // Required features are listed first as not found, red when required and
                    // yellow when optional with warnings on; found keys below overwrite these
                    // rows.
                    foreach (Feature f in required)
                    {
                        // Placeholder row: name, version, required text, type Unknown, the
                        // NotFound text under expires, and empty codes.
                        System.String[] sa = new System.String[]
                        {
                            f.name, f.version, f.required.text,
                            f.type.text,
                            getStringResource("NotFound"),
                            f.codes
                        };
                        System.Windows.Forms.ListViewItem r = new ListViewItem(sa);
                        // The Tag carries the Feature, so the matching loop below can read the
                        // row's required state.
                        r.Tag = f;

                        licenseListView.Items.Add(r);
                        // A missing optional feature is yellow only while warnings are on
                        // (threshold above zero); otherwise it keeps the default background.
                        if (f.required == FeatureRequired.Yes)
                        {
                            r.BackColor = ERROR_BACK_COLOUR;
                        }
                        else if (threshold > 0)
                        {
                            r.BackColor = WARNING_BACK_COLOUR;
                        }
                    }

                    // Reading features may fail; getFeatures then leaves the list empty and puts
                    // the reason in the status label.
                    foreach (Feature f in getFeatures())
                    {
                        // Stays null after the loop unless a row matched.
                        System.Windows.Forms.ListViewItem item = null;
                        // Default for a key that matches no row; it is written into the Required
                        // column of the new row.
                        FeatureRequired required = FeatureRequired.No;
                        // A row matches on name ignoring case and on the exact version text; the
                        // matched row keeps its required state.
                        foreach (System.Windows.Forms.ListViewItem i in licenseListView.Items)
                        {
                            // Each iteration assigns the row and clears it again on a mismatch, so
                            // a finished loop without a break leaves item null.
                            item = i;
                            // Rows added earlier in this same loop for other keys also match; two
                            // keys with the same name and version share one row, and the later
                            // key's type, days and codes win.
                            if ((item.Text.ToLower().Equals(f.name.ToLower())) &&
                                (item.SubItems[1].Text.Equals(f.version)))
                            {
                                // Keeps Yes or Optional from the placeholder row so expiry
                                // colouring below still treats a required feature as required.
                                required = ((Feature)item.Tag).required;
                                break;
                            }
                            item = null;
                        }

                        // A key that matches no required row is added with required set to No.
                        if (item == null)
                        {
                            // Type, expires and codes start empty and are filled below like those
                            // of a matched row.
                            System.String[] sa = new System.String[] { f.name, f.version, required.text, "", "", "" };
                            item = new ListViewItem(sa);
                            licenseListView.Items.Add(item);
                        }

                        // Example: remaining -3 shows the Expired text formatted with "3",
                        // remaining 12 shows "12", and a permanent key shows the NoExpiry text
                        // whatever its days value.
                        System.String expires = "";
                        if (f.type == FeatureType.Permanent)
                        {
                            expires = getStringResource("NoExpiry");
                        }
                        else if (f.remaining < 0)
                        {
                            expires = System.String.Format(getStringResource("Expired"), (-f.remaining).ToString());
                        }
                        else
                        {
                            expires = f.remaining.ToString();
                        }

                        // Overwrites the placeholder's Unknown type, NotFound text and empty codes
                        // with the key's values.
                        item.SubItems[3].Text = f.type.text;
                        item.SubItems[4].Text = expires;
                        item.SubItems[5].Text = f.codes;
                        // The key's Feature replaces the placeholder; its required state is No, so
                        // a later key matching this row is treated as not required.
                        item.Tag = f;

                        // Expired is red only for a required feature and yellow otherwise; a
                        // permanent key is never coloured.
                        if ((f.type != FeatureType.Permanent) && (f.remaining < 0))
                        {
                            // Example: remaining -1 gives red for a required feature and yellow
                            // for an optional or non-required one.
                            item.BackColor = (required != FeatureRequired.Yes) ? WARNING_BACK_COLOUR : ERROR_BACK_COLOUR;
                        }
                        else if ((threshold > 0)
                            && (f.type != FeatureType.Permanent) && (f.remaining <= threshold))
                        {
                            item.BackColor = WARNING_BACK_COLOUR;
                        }
                        else
                        {
                            // Resets any red or yellow set earlier in this fill for a required row
                            // now found and valid.
                            item.BackColor = licenseListView.BackColor;
                        }
                    }

                    // Sorts with the sorter's current column and order, so a column chosen by the
                    // user is kept across refreshes.
                    licenseListView.Sort();
                }
            }
        }

        /// <summary>
        /// Places the buttons from the right edge leftwards and gives the location box the width
        /// left over. Example: panel 356, label 97, refresh, folder and file 34 each, gives 157
        /// less the box's right margin.
        /// </summary>
        private void updateLocation()
        {
            // Does nothing for other panels; updateStatus calls it again when the status panel is
            // next shown.
            if (panel == statusPanel)
            {
                // Starts from the full row width and subtracts the space of every control shown in
                // the row.
                int r = locationPanel.Width;
                r -= controlWidth(locationLabel);
                r -= controlWidth(refreshButton);
                if ((browse == BrowseOptions.File) || (browse == BrowseOptions.Both))
                {
                    r -= controlWidth(browseFileButton);
                }
                if ((browse == BrowseOptions.Folder) || (browse == BrowseOptions.Both))
                {
                    r -= controlWidth(browseFolderButton);
                }
                // The text box keeps its left position and only its width changes.
                locationText.Width = r - locationText.Margin.Right;

                // Starts one pixel in from the right edge; the file button sits rightmost, then
                // folder, then refresh.
                int q = locationPanel.Width - 1;

                if ((browse == BrowseOptions.File) || (browse == BrowseOptions.Both))
                {
                    q -= controlWidth(browseFileButton);
                    browseFileButton.Left = q + browseFileButton.Margin.Left;
                }
                if ((browse == BrowseOptions.Folder) || (browse == BrowseOptions.Both))
                {
                    q -= controlWidth(browseFolderButton);
                    browseFolderButton.Left = q + browseFolderButton.Margin.Left;
                }

                // The refresh button is always shown, so it is always placed, to the left of
                // whichever browse buttons are visible.
                q -= controlWidth(refreshButton);
                refreshButton.Left = q + refreshButton.Margin.Left;
            }
        }

        /// <summary>
        /// Listing adapters may open the search dialog, so this runs only while the help panel is
        /// shown.
        /// </summary>
        private void updateHelp()
        {
            // Rebuilt on each call, so a changed filter or a new search shows on the next visit to
            // the panel.
            if (panel == helpPanel)
            {
                System.String t = "";
                // Header and underline rows come from resources and use the same column layout as
                // the adapter rows.
                t = t + (System.String.Format(ADAPTER_FORMAT, getStringResource("AdapterHeaderNumber"),
                    getStringResource("AdapterHeaderCode"), getStringResource("AdapterHeaderDescription"))) + "\r\n";
                t = t + (System.String.Format(ADAPTER_FORMAT, getStringResource("AdapterUnderlineNumber"),
                    getStringResource("AdapterUnderlineCode"), getStringResource("AdapterUnderlineDescription"))) + "\r\n";
                // Numbers start at 1 and carry a trailing dot, so "1." fills three of the first
                // column's width.
                int k = 1;
                // An empty cache opens the search dialog here, before the text is built.
                foreach (Adapter a in getAdapters())
                {
                    t = t + (System.String.Format(ADAPTER_FORMAT, k + ".", a.address, a.description));
                    t = t + ("\r\n");
                    k++;
                }
                // Replaces the whole text box content, including any earlier list.
                adapterText.Text = t;
            }
        }

        /// <summary>
        /// Space a control takes in a row: its width plus both horizontal margins.
        /// </summary>
        private int controlWidth(System.Windows.Forms.Control control)
        {
            // Example: a 28-wide button with margins of 3 on each side takes 34.
            return control.Margin.Left + control.Width + control.Margin.Right;
        }

        // NOTE: must return String; initialise String to guarantee return value
        private System.String initialBrowseFolder()
        {
            System.String folder = "";
            // An existing file starts the dialog in its folder; an existing folder starts there.
            if (File.Exists(locationText.Text))
            {
                folder = Path.GetDirectoryName(locationText.Text);
            }
            else if (Directory.Exists(locationText.Text))
            {
                folder = locationText.Text;
            }
            else
            {
                // When the location names neither an existing file nor folder, the start folder is
                // taken from "." instead.
                folder = Path.GetFileName(".");
            }
            return folder;
        }

        /// <summary>
        /// Replaces "%sc%" in the body with the adapter list; adapters are searched for only when
        /// the placeholder is present.
        /// </summary>
        private System.String expandBody()
        {
            System.String b = body;

            // Without the placeholder the body is returned unchanged and no adapter search runs.
            if (body.Contains("%sc%"))
            {
                System.String sc = "";
                // This first call may open the search dialog; later calls in this method reuse the
                // filled cache.
                if (getAdapters().Count > 0)
                {
                    System.String scs = "";
                    int i = 1;
                    foreach (Adapter a in getAdapters())
                    {
                        // Each adapter line is indented by two spaces inside the mail body.
                        scs = scs + "  ";
                        scs = scs + (System.String.Format(ADAPTER_FORMAT, i + ".", a.address, a.description));
                        // "%0D" is an encoded carriage return, so each adapter starts a new line
                        // in the mailto body.
                        scs = scs + ("%0D");
                        i++;
                    }
                    // The ServerCodeBody resource gets the adapter lines and, as a second
                    // argument, the literal "1" when exactly one adapter exists, otherwise the
                    // ServerCodePrompt text.
                    sc = sc + (System.String.Format(getStringResource("ServerCodeBody"), scs,
                        ((getAdapters().Count != 1) ? getStringResource("ServerCodePrompt") : "1")));
                }
                else
                {
                    // Used when even the search dialog found no adapters.
                    sc = sc + (getStringResource("ServerCodeEmptyBody"));
                }
                // Replaces every occurrence of the placeholder, not just the first.
                b = b.Replace("%sc%", sc);
            }

            return b;
        }

        /// <summary>
        /// An empty list opens the search dialog, which runs initializeAdapters through
        /// AdapterInitializer; if nothing is found the dialog opens again on the next call.
        /// </summary>
        private System.Collections.Generic.List<Adapter> getAdapters()
        {
            // Only an empty cache triggers the dialog; setFilters clears the cache to force a new
            // search.
            if (adapters.Count == 0)
            {
                ServerCodeSearch s = new ServerCodeSearch(new AdapterInitializer(this));
                s.ShowDialog();
            }
            // Returns the field as it stands after the dialog, which initializeAdapters may have
            // replaced with a new list.
            return adapters;
        }

        /// <summary>
        /// Reads the location only when the cache is empty, so an empty result is re-read on every
        /// call; the status label is cleared on success.
        /// </summary>
        private System.Collections.Generic.List<Feature> getFeatures()
        {
            if (features.Count == 0)
            {
                // Stays null on success, which clears the status label below.
                System.String e = null;
                System.String l = locationText.Text;
                // A file is tested before a folder, so a path naming a file is never read as a
                // folder.
                if (File.Exists(l))
                {
                    if (!addFileToFeatures(l))
                    {
                        // The message names the file and says whether it was read as XML or as a
                        // key file.
                        e = System.String.Format(getStringResource(!Path.GetExtension(l).Equals(".xml", StringComparison.OrdinalIgnoreCase) ?
                            "InvalidElmFile" : "InvalidXmlFile"), Path.GetFileName(l));
                    }
                }
                else if (Directory.Exists(l))
                {
                    if (!addFolderToFeatures(l))
                    {
                        // Reported when no file in the folder yielded a key, including an empty
                        // folder.
                        e = getStringResource("InvalidFolder");

                    }
                }
                else
                {
                    // Covers a location that names nothing on disk.
                    e = getStringResource("InvalidLocation");
                }
                // The label is updated only when a re-read happens; a cached result leaves the
                // last message in place.
                statusLabel.Text = e != null ? e : "";
            }

            return features;
        }

        /// <summary>
        /// True when the file yielded at least one key, valid or not; any read or parse error gives
        /// false. Files ending ".xml" in any case are read as XML, all others as single-key files.
        /// </summary>
        private System.Boolean addFileToFeatures(System.String file)
        {
            // Stays false when the file holds no key or any step throws.
            System.Boolean r = false;
            System.Int32 k = 0;
            try
            {
                // Reads the whole file with the reader's default encoding detection.
                StreamReader s = new StreamReader(file);
                System.String[] keys = null;
                // The file's extension, not its content, picks the parser here.
                if (Path.GetExtension(file).Equals(".xml", StringComparison.OrdinalIgnoreCase))
                {
                    keys = getKeysFromXml(s.ReadToEnd());
                }
                else
                {
                    keys = getKeysFromElm(s.ReadToEnd());
                }
                // Closed before the keys are added; an exception while reading skips this and goes
                // to the catch.
                s.Close();
                // Invalid keys still set the result to true, so a file of only invalid keys counts
                // as read.
                for (System.Int32 i = 0; i < keys.Length; i++)
                {
                    k += addKeyToFeatures(keys[i]) ? 1 : 0;
                    r = true;
                }
            }
            catch (System.Exception e)
            {
                // Features added before the exception stay in the cache.
                r = false;
            }

            return r;
        }

        /// <summary>
        /// Adds a feature only for a key LicenseElm accepts; an invalid key adds nothing and
        /// returns false.
        /// </summary>
        private System.Boolean addKeyToFeatures(System.String key)
        {
            System.Boolean r = false;
            // Every property is read only after LicenseElm accepts the key.
            if (LicenseElm.isKeyValid(key))
            {
                System.String f = LicenseElm.getFeatureFromKey(key);
                System.String v = LicenseElm.getVersionFromKey(key);
                System.Boolean t = LicenseElm.isKeyTrial(key);
                System.Boolean e = LicenseElm.doesKeyExpire(key);
                System.Int32 d = LicenseElm.getDaysRemainingFromKey(key);
                System.Boolean p = LicenseElm.isKeyAnyHost(key);
                // Number of host ids stored in a key that is not for any host.
                System.Int32 n = LicenseElm.getNumHostIdsFromKey(key);

                // Trial wins over Permanent, which wins over the default Temporary.
                FeatureType g = FeatureType.Temporary;
                System.String s = "";

                // A key that does not expire is Permanent unless the trial test below overrides
                // it.
                if (!e)
                {
                    g = FeatureType.Permanent;
                }
                if (t)
                {
                    g = FeatureType.Trial;
                }
                // Any-host keys show one resource text instead of a host list.
                if (p)
                {
                    s = getStringResource("AnyHost");
                }
                else
                {
                    // Host ids are joined with ", " in the order the key stores them.
                    for (System.Int32 i = 0; i < n; i++)
                    {
                        if (i > 0)
                        {
                            s = s + ", ";
                        }
                        System.String h = LicenseElm.getHostIdFromKey(key, i);
                        System.String q = null;
                        if (h.Length == 8)
                        {
                            System.Int32[] v1 = new System.Int32[]
                            {
                                System.Convert.ToInt32(h.Substring(0, 2), 16),
                                System.Convert.ToInt32(h.Substring(2, 2), 16),
                                System.Convert.ToInt32(h.Substring(4, 2), 16),
                                System.Convert.ToInt32(h.Substring(6, 2), 16)
                            };
                            if ((v1[0] >= 0x00) && (v1[0] <= 0xff) && (v1[1] >= 0x00) && (v1[1] <= 0xff) &&
                                (v1[2] >= 0x00) && (v1[2] <= 0xff) && (v1[3] >= 0x00) && (v1[3] <= 0xff))
                            {
                                q = v1[0] + "." + v1[1] + "." + v1[2] + "." + v1[3];
                            }
                        }
                        // Ids of any other length are shown as stored.
                        s = s + (q != null ? q : h);
                    }
                }

                // Added as not required; updateStatus takes the required state from the matching
                // placeholder row.
                features.Add(new Feature(f, v, FeatureRequired.No, g, d, s));
                r = true;
            }
            return r;
        }

        /// <summary>
        /// Files are read only below a size limit: under 0x20000 (131072) bytes for XML, under
        /// 0x400 (1024) bytes for others. Subfolders are not searched.
        /// </summary>
        private System.Boolean addFolderToFeatures(System.String folder)
        {
            System.Boolean r = false;
            // Lists files of this folder only, in the order Directory.GetFiles returns them.
            foreach (System.String file in Directory.GetFiles(folder))
            {
                System.Boolean x = Path.GetExtension(file).Equals(".xml", StringComparison.OrdinalIgnoreCase);
                FileInfo fi = new FileInfo(file);
                // Example: a 2000-byte ".xml" file is read, a 2000-byte key file without that
                // extension is skipped.
                if ((x && (fi.Length < 0x20000)) || (!x && (fi.Length < 0x400)))
                {
                    if (addFileToFeatures(file))
                    {
                        // True if any file yielded keys; one failing file does not stop the rest.
                        r = true;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Runs up to three passes over the network adapter configurations, stopping at the first
        /// pass that finds any: first with the filters applied and a connection name required, then
        /// without filters, then without the name requirement.
        /// </summary>
        private void initializeAdapters()
        {
            // Replaces the list rather than clearing it; getAdapters reads the field after the
            // dialog closes, so it sees this new list.
            adapters = new System.Collections.Generic.List<Adapter>();
            // Fallback description for adapters that report none.
            System.String u = getStringResource("Unknown");
            // When true, adapters without a connection name are accepted too.
            System.Boolean all = false;
            // When true, the filters are ignored.
            System.Boolean any = false;
            // The filter text is split on ";" into separate entries.
            System.String[] filterArray = StringUtil.split(filters, ";");
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            // The instances are queried once and walked again on each pass.
            ManagementObjectCollection i = mc.GetInstances();
            do
            {
                System.Collections.ICollection col = i;
                foreach (ManagementObject ao in col)
                {
                    // Keeps the UI responsive while the management query is slow.
                    Application.DoEvents();
                    // The connection name may come from a related object when the configuration
                    // itself lacks it.
                    System.String n = getAdapterProperty(ao, "NetConnectionID", "", true);
                    System.String a = getAdapterProperty(ao, "MacAddress", "", false);
                    System.String p = getAdapterProperty(ao, "PhysicalAdapter", "", false);
                    System.String ad = getAdapterProperty(ao, "Description", u, false);
                    // An adapter needs a MAC address and is skipped only when PhysicalAdapter
                    // reads "false"; an absent property counts as physical.
                    if (!System.String.IsNullOrEmpty(a) && !p.ToLower().Equals("false"))
                    {
                        // In the first two passes only adapters with a connection name qualify.
                        if (all || (!System.String.IsNullOrEmpty(n)))
                        {
                            System.Boolean o = false;
                            if (!any)
                            {
                                for (System.Int32 j = 0; j < filterArray.Length; j++)
                                {
                                    // A filter excludes an adapter whose description contains it,
                                    // ignoring case; an empty filter entry matches every
                                    // description.
                                    if (ad.ToLower().Contains(filterArray[j].ToLower()))
                                    {
                                        o = true;
                                        break;
                                    }
                                }
                            }
                            if (!o)
                            {
                                // The Adapter constructor strips colons from the MAC address.
                                adapters.Add(new Adapter(a, ad));
                            }
                        }
                    }
                }
                // Example with the default filters: if the only named adapter's description
                // contains "virtual", pass 1 finds none and pass 2, without filters, accepts it.
                if (adapters.Count > 0)
                {
                    break;
                }
                else if (!any)
                {
                    any = true;
                }
                else if (!all)
                {
                    all = true;
                }
                else
                {
                    // After the third pass the search ends even with an empty list, and
                    // getAdapters then returns that empty list.
                    break;
                }
            } while (true);
        }

        /// <summary>
        /// Matches the property name ignoring case; when the value is missing and checkRelated is
        /// set, looks one level into related objects before using the fallback.
        /// </summary>
        private System.String getAdapterProperty(System.Management.ManagementObject adapter, System.String property,
            System.String fallback, bool checkRelated)
        {
            // Null means not found; only the fallback below turns it into a value.
            System.String value = null;
            PropertyDataCollection pdc = adapter.Properties;
            foreach (PropertyData p in pdc)
            {
                System.String n = p.Name.ToLower();
                if (n.Equals(property.ToLower()))
                {
                    // A property with a null value is skipped, and the search goes on among the
                    // remaining properties.
                    if (p.Value != null)
                    {
                        value = p.Value.ToString();
                        break;
                    }
                }
            }

            if (value == null)
            {
                if (checkRelated)
                {
                    // Related objects are searched in the order GetRelated returns them, stopping
                    // at the first value.
                    foreach (ManagementObject r in adapter.GetRelated())
                    {
                        // Recursion with checkRelated false and a null fallback, so it goes
                        // exactly one level deep and a miss stays null.
                        value = getAdapterProperty(r, property, null, false);
                        if (value != null)
                        {
                            break;
                        }
                    }
                }
            }

            if (value == null)
            {
                // For a property with no value anywhere, the caller's fallback is returned, which
                // may be null.
                value = fallback;
            }

            return value;
        }

        /// <summary>
        /// Returns the trimmed text of every "key" element at any depth; a parse error or no such
        /// element gives an empty array, never null.
        /// </summary>
        private System.String[] getKeysFromXml(System.String xml)
        {
            // Stays null when no key element exists; the return maps that to the empty array.
            System.String[] keys = null;
            try
            {
                XmlDocument d = new XmlDocument();
                // No resolver, so external entities and DTDs are not fetched while loading.
                d.XmlResolver = null;
                d.LoadXml(xml);
                // The element name match is case-sensitive, so "Key" or "KEY" elements are not
                // found.
                XmlNodeList l = d.SelectNodes("//key");
                if (l.Count > 0)
                {
                    keys = new System.String[l.Count];
                    int i;
                    for (i = 0; i < l.Count; i++)
                    {
                        // Only surrounding whitespace is removed; an empty element yields an empty
                        // key string.
                        keys[i] = l[i].InnerText.Trim();
                    }
                }
            }
            catch (System.Exception x)
            {
                // Any load or query error discards keys found so far.
                keys = EMPTY_STRING_ARRAY;
            }
            return keys != null ? keys : EMPTY_STRING_ARRAY;
        }

        /// <summary>
        /// Format: header line, key line, then optionally a blank line, "C" and a line starting
        /// "1". A file ending right after the key is accepted; any other deviation yields no key.
        /// </summary>
        private System.String[] getKeysFromElm(System.String elm)
        {
            System.String[] keys = null;

            try
            {
                StringReader r = new StringReader(elm);
                // The header is compared after lower-casing but without trimming, so leading or
                // trailing spaces make the file unreadable.
                System.String s1 = r.ReadLine();
                if ((s1 != null) && (s1.ToLower().Equals(ELM_PREFIX)))
                {
                    // The key line is taken untrimmed.
                    System.String s2 = r.ReadLine();
                    if (s2 != null)
                    {
                        keys = new string[] { s2 };
                        System.String s3 = r.ReadLine();
                        // The third line must be blank or whitespace only.
                        if ((s3 != null) && (s3.Trim().Equals("")))
                        {
                            System.String s4 = r.ReadLine();
                            if ((s4 != null) && (s4.Trim().Equals("C")))
                            {
                                System.String s5 = r.ReadLine();
                                // Example: header, key, blank, "C", "1" yields the key; header,
                                // key, blank, "C" with nothing after yields none.
                                if ((s5 == null) || !s5.Trim().StartsWith("1"))
                                {
                                    keys = null;
                                }
                            }
                            else
                            {
                                keys = null;
                            }
                        }
                        else
                        {
                            keys = null;
                        }
                    }
                }
            }
            catch (System.Exception x)
            {
                // StringReader errors end parsing the same way as a format mismatch.
                keys = null;
            }

            // An empty result covers both a mismatch and an empty file.
            return keys != null ? keys : EMPTY_STRING_ARRAY;
        }

        /// <summary>
        /// Any existing file or folder at the target path is removed first, and the parent folder
        /// created; any failure returns 0.
        /// </summary>
        private System.Int32 writeKeysToXml(System.String[] keys, System.String xml)
        {
            // Count reported by LicenseElm; 0 also signals failure.
            System.Int32 r = 0;
            try
            {
                if (File.Exists(xml))
                {
                    File.Delete(xml);
                }
                // A folder at the target path is deleted with all its contents.
                if (Directory.Exists(xml))
                {
                    Directory.Delete(xml, true);
                }
                // The parent folder is created only when missing.
                if (!Directory.Exists(Path.GetDirectoryName(xml)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(xml));
                }
                // This control is passed as the LicenseElm.Reporter it implements.
                r = LicenseElm.writeKeysToXml(keys, new java.io.File(xml), this);
            }
            catch (System.Exception e)
            {
                r = 0;
            }
            return r;
        }

        /// <summary>
        /// Writes one file per valid key, named by its feature, in the location folder, or in the
        /// folder of the location when it is a file. Same-feature keys overwrite each other, and a
        /// failure part way returns 0 though earlier files stay written.
        /// </summary>
        private System.Int32 writeKeysToElm(System.String[] keys, System.String elm)
        {
            // Counts written files; invalid keys do not add to it.
            System.Int32 r = 0;
            try
            {
                // An existing file at the location is never overwritten; its folder is used
                // instead.
                if (File.Exists(elm))
                {
                    elm = Path.GetDirectoryName(elm);
                }
                if (!Directory.Exists(elm))
                {
                    Directory.CreateDirectory(elm);
                }
                for (System.Int32 i = 0; i < keys.Length; i++)
                {
                    System.String key = keys[i];
                    if (LicenseElm.isKeyValid(key))
                    {
                        System.String f = LicenseElm.getFeatureFromKey(key);
                        // The feature name becomes the file name with no extension, so getFeatures
                        // reads it as a key file.
                        System.String p = Path.Combine(elm, f);
                        if (File.Exists(p))
                        {
                            File.Delete(p);
                        }
                        StreamWriter s = File.CreateText(p);
                        // Must stay in the layout getKeysFromElm accepts: header, key, blank, "C",
                        // "1".
                        s.WriteLine("!<Elan-License-Manager-Key>");
                        s.WriteLine(key);
                        s.WriteLine("");
                        s.WriteLine("C");
                        s.WriteLine("1");
                        s.Flush();
                        s.Close();
                        // Counted only after the file is flushed and closed.
                        r++;
                    }
                    else
                    {
                        // Each invalid key shows its own message and writing continues with the
                        // next key.
                        invalidKey(key);
                    }
                }
            }
            catch (System.Exception e)
            {
                r = 0;
            }
            return r;
        }

        /// <summary>
        /// Public as a member of LicenseElm.Reporter; shows a modal warning with the key inserted
        /// into the InvalidKey resource text.
        /// </summary>
        public virtual void invalidKey(System.String key)
        {
            MessageBox.Show(
                System.String.Format(getStringResource("InvalidKey"), key),
                getStringResource("Warning"),
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Exclamation
            );
        }

        /// <summary>
        /// Fires on every keystroke, so typing a path re-reads the location after each character.
        /// </summary>
        private void locationText_TextChanged(object sender, System.EventArgs e)
        {
            // Any change to the location discards the cached features so the list reflects the new
            // place.
            features.Clear();
            updateStatus();
        }

        /// <summary>
        /// Forces a re-read even when the location text has not changed.
        /// </summary>
        private void refreshButton_Click(System.Object sender, System.EventArgs e)
        {
            features.Clear();
            updateStatus();
        }

        /// <summary>
        /// Start folder follows the current location, as in browseFolderButton_Click.
        /// </summary>
        private void browseFileButton_Click(System.Object sender, System.EventArgs e)
        {
            FileDialog d = new OpenFileDialog();
            d.InitialDirectory = initialBrowseFolder();
            if (d.ShowDialog().Equals(DialogResult.OK))
            {
                // Setting the text raises TextChanged, which clears the cache and refills the
                // list.
                locationText.Text = d.FileName;
            }
        }

        private void browseFolderButton_Click(System.Object sender, System.EventArgs e)
        {
            // A cancelled dialog leaves the location unchanged.
            FolderBrowserDialog f = new FolderBrowserDialog();
            f.SelectedPath = initialBrowseFolder();
            if (f.ShowDialog().Equals(DialogResult.OK))
            {
                locationText.Text = f.SelectedPath;
            }
        }

        /// <summary>
        /// Wired to all three toggle check boxes; each carries its panel in Tag.
        /// </summary>
        private void checkBox_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            CheckBox c = (CheckBox)sender;
            // Unchecking fires too; only the newly checked toggle switches panels.
            if (c.Checked)
            {
                updatePanel((Panel)c.Tag);
            }
        }

        private void requestButton_Click(System.Object sender, System.EventArgs e)
        {
            // Subject and body are placed in the mailto URL without further encoding, so their
            // text must already be URL-ready.
            System.String address = "mailto:" + this.address + "?subject=" + subject + "&body=" + expandBody();
            // Shell execution hands the mailto URL to the system's default mail handler.
            Process p = new Process();
            p.StartInfo.FileName = address;
            p.StartInfo.UseShellExecute = true;
            p.StartInfo.RedirectStandardOutput = false;
            p.Start();
            // Releases the Process object without waiting for the mail program.
            p.Dispose();
            // Shows the help panel, which lists the adapter codes sent in the request.
            updatePanel(helpPanel);
        }

        /// <summary>
        /// Only puts the chosen file's path in the license box; nothing is read until the install
        /// button is pressed.
        /// </summary>
        private void browseButton_Click(System.Object sender, System.EventArgs e)
        {
            FileDialog d = new OpenFileDialog();
            // "." resolves against the process's current directory.
            d.InitialDirectory = ".";
            if (d.ShowDialog().Equals(DialogResult.OK))
            {
                licenseTextBox.Text = d.FileName;
            }
        }

        /// <summary>
        /// Pasted text starting with an XML, batch or key-file prefix is parsed directly; any other
        /// text is taken as a path to a file. Installation goes to XML when the location ends in
        /// ".xml", otherwise to key files.
        /// </summary>
        private void installButton_Click(System.Object sender, System.EventArgs e)
        {
            // Stays null when there is nothing to parse, which skips all parsing below.
            System.String t = null;
            // Surrounding whitespace is trimmed before the prefix test, so pasted text with
            // leading blank lines still matches.
            System.String s = licenseTextBox.Text.Trim();
            if (System.String.IsNullOrEmpty(s))
            {
                MessageBox.Show(getStringResource("EmptyLicenseText"));
            }
            else if (s.ToLower().StartsWith(XML_PREFIX) || s.ToLower().StartsWith(BAT_PREFIX) || s.ToLower().StartsWith(ELM_PREFIX))
            {
                t = s;
            }
            else
            {
                // A relative path resolves against the current directory.
                String p = Path.GetFullPath(s);
                if (!File.Exists(p))
                {
                    MessageBox.Show(getStringResource("NonExistentLicenseFile"));
                }
                else
                {
                    // The whole file is read as text and then judged by the same prefixes as
                    // pasted text.
                    StreamReader r = new StreamReader(p);
                    t = r.ReadToEnd();
                    r.Close();
                }
            }
            System.String[] keys = null;
            if (t != null)
            {
                // The file's content decides the parser here, so a key file with any extension is
                // accepted, unlike in getFeatures.
                if (t.ToLower().StartsWith(XML_PREFIX))
                {
                    keys = getKeysFromXml(t);
                }
                else if (t.ToLower().StartsWith(BAT_PREFIX))
                {
                    keys = LicenseElm.getKeysFromBat(t);
                }
                else if (t.ToLower().StartsWith(ELM_PREFIX))
                {
                    keys = getKeysFromElm(t);
                }
                // Null means the text matched no known format; an empty array means a known format
                // with no keys.
                if (keys == null)
                {
                    // Reached for a file whose content starts with none of the three prefixes.
                    MessageBox.Show(getStringResource("UnknownLicenseSource"));
                }
                else if (keys.Length == 0)
                {
                    MessageBox.Show(getStringResource("NoKeysFound"));
                }
                else
                {
                    System.Int32 q = 0;
                    // The location is trimmed and its ".xml" test ignores case because of the
                    // lower-casing.
                    String r = locationText.Text.Trim();
                    if (r.ToLower().EndsWith(".xml"))
                    {
                        q = writeKeysToXml(keys, r);
                    }
                    else
                    {
                        q = writeKeysToElm(keys, r);
                    }
                    // A count of 0 covers both a write failure and a list holding only invalid
                    // keys.
                    if (q > 0)
                    {
                        MessageBox.Show(System.String.Format(getStringResource("FeaturesInstalled"), q));
                        // Clears the cache so the status panel shows the newly installed keys.
                        features.Clear();
                        // Switching to the status panel refills the list from the location just
                        // written.
                        updatePanel(statusPanel);

                    }
                    else
                    {
                        MessageBox.Show(getStringResource("NoFeaturesInstalled"));
                    }
                }
            }
        }

        /// <summary>
        /// Only copy drops are accepted; of dropped files just the first is taken, and text is
        /// taken as is.
        /// </summary>
        private void LicenseElmUi_DragEnter(System.Object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Reset on each enter, so an abandoned drag leaves nothing for a later drop.
            drop = null;
            if ((e.AllowedEffect & DragDropEffects.Copy).Equals(DragDropEffects.Copy))
            {
                System.Windows.Forms.IDataObject t = e.Data;
                if (t.GetDataPresent(DataFormats.FileDrop, false))
                {
                    // With several files dropped, only the first path is kept.
                    String[] f = (String[])t.GetData(DataFormats.FileDrop);
                    if (f != null && f.Length > 0)
                    {
                        drop = f[0];
                    }
                }
                else if (t.GetDataPresent(DataFormats.Text, false))
                {
                    // Text is converted with ToString and kept whole.
                    drop = t.GetData(DataFormats.Text).ToString();
                }
            }
            // Without Copy rights or a usable format, the drop is refused.
            e.Effect = drop != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void LicenseElmUi_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Null when DragEnter accepted nothing.
            if (drop != null)
            {
                // Switches to the install panel so the dropped path or text is visible before
                // installing.
                updatePanel(installPanel);
                // Dropped text only fills the box; the user still presses install.
                licenseTextBox.Text = drop;
                drop = null;
            }
        }

        
        /// <summary>
        /// Relies on the LicenseListViewItemSorter set in the constructor; another sorter type
        /// makes the cast throw.
        /// </summary>
        private void licenseListView_ColumnClick(System.Object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            LicenseListViewItemSorter o = (LicenseListViewItemSorter)licenseListView.ListViewItemSorter;
            // Clicking the sorted column flips the order; a new column sorts ascending.
            if (e.Column == o.getColumn())
            {
                o.setOrder((o.getOrder().Equals(SortOrder.Ascending)) ? SortOrder.Descending : SortOrder.Ascending);
            }
            else
            {
                o.setColumn(e.Column);
                o.setOrder(SortOrder.Ascending);
            }
            // Re-sorts at once with the new column and order.
            licenseListView.Sort();
        }

        /// <summary>
        /// Does nothing when no Form is among the ancestors.
        /// </summary>
        private void okButton_Click(System.Object sender, System.EventArgs e)
        {
            // Closes the nearest enclosing form, whatever level the control sits at.
            for (Control c = this.Parent; c != null; c = c.Parent) {
                if (c is System.Windows.Forms.Form)
                {
                    ((Form)c).Close();
                    break;
                }
            }
        }

		/// <summary>
		/// Releases the component container, then the base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Creates and lays out every child control, attaches the event handlers and loads images
        /// and texts from the control's resources; the three panels get design-time positions here
        /// and are docked to fill mainPanel by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseElmUi));
            this.licensePictureBox = new System.Windows.Forms.PictureBox();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.helpPanel = new System.Windows.Forms.Panel();
            this.adapterText = new System.Windows.Forms.TextBox();
            this.helpText = new System.Windows.Forms.TextBox();
            this.installPanel = new System.Windows.Forms.Panel();
            this.installText = new System.Windows.Forms.TextBox();
            this.installButton = new System.Windows.Forms.Button();
            this.browseButton = new System.Windows.Forms.Button();
            this.licenseTextBox = new System.Windows.Forms.TextBox();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.statusLabel = new System.Windows.Forms.Label();
            this.locationPanel = new System.Windows.Forms.Panel();
            this.refreshButton = new System.Windows.Forms.Button();
            this.browseFolderButton = new System.Windows.Forms.Button();
            this.locationLabel = new System.Windows.Forms.Label();
            this.browseFileButton = new System.Windows.Forms.Button();
            this.locationText = new System.Windows.Forms.TextBox();
            this.licenseListView = new System.Windows.Forms.ListView();
            this.featureHeader = new System.Windows.Forms.ColumnHeader();
            this.versionHeader = new System.Windows.Forms.ColumnHeader();
            this.requiredHeader = new System.Windows.Forms.ColumnHeader();
            this.typeHeader = new System.Windows.Forms.ColumnHeader();
            this.expiresHeader = new System.Windows.Forms.ColumnHeader();
            this.codeHeader = new System.Windows.Forms.ColumnHeader();
            this.requestButton = new System.Windows.Forms.Button();
            this.defaultLicenseImages = new System.Windows.Forms.ImageList(this.components);
            this.navigationFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.statusCheckBox = new System.Windows.Forms.CheckBox();
            this.licenseCheckBox = new System.Windows.Forms.CheckBox();
            this.helpCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.licensePictureBox)).BeginInit();
            this.mainPanel.SuspendLayout();
            this.helpPanel.SuspendLayout();
            this.installPanel.SuspendLayout();
            this.statusPanel.SuspendLayout();
            this.locationPanel.SuspendLayout();
            this.navigationFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // licensePictureBox
            // 
            this.licensePictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.licensePictureBox.Image = ((System.Drawing.Image)(resources.GetObject("licensePictureBox.Image")));
            this.licensePictureBox.Location = new System.Drawing.Point(624, 0);
            this.licensePictureBox.Name = "licensePictureBox";
            this.licensePictureBox.Size = new System.Drawing.Size(165, 166);
            this.licensePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.licensePictureBox.TabIndex = 0;
            this.licensePictureBox.TabStop = false;
            // 
            // mainPanel
            // 
            this.mainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainPanel.BackColor = System.Drawing.SystemColors.Control;
            this.mainPanel.Controls.Add(this.helpPanel);
            this.mainPanel.Controls.Add(this.installPanel);
            this.mainPanel.Controls.Add(this.statusPanel);
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(618, 241);
            this.mainPanel.TabIndex = 1;
            // 
            // helpPanel
            // 
            this.helpPanel.Controls.Add(this.adapterText);
            this.helpPanel.Controls.Add(this.helpText);
            this.helpPanel.Location = new System.Drawing.Point(492, 3);
            this.helpPanel.Name = "helpPanel";
            this.helpPanel.Size = new System.Drawing.Size(117, 172);
            this.helpPanel.TabIndex = 2;
            // 
            // adapterText
            // 
            this.adapterText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.adapterText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.adapterText.Location = new System.Drawing.Point(3, 75);
            this.adapterText.Multiline = true;
            this.adapterText.Name = "adapterText";
            this.adapterText.ReadOnly = true;
            this.adapterText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.adapterText.Size = new System.Drawing.Size(111, 94);
            this.adapterText.TabIndex = 8;
            this.adapterText.WordWrap = false;
            // 
            // helpText
            // 
            this.helpText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.helpText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.helpText.Location = new System.Drawing.Point(3, 3);
            this.helpText.Multiline = true;
            this.helpText.Name = "helpText";
            this.helpText.ReadOnly = true;
            this.helpText.Size = new System.Drawing.Size(111, 66);
            this.helpText.TabIndex = 6;
            this.helpText.Text = "Please call Vendor OEM for a license.";
            // 
            // installPanel
            // 
            this.installPanel.Controls.Add(this.installText);
            this.installPanel.Controls.Add(this.installButton);
            this.installPanel.Controls.Add(this.browseButton);
            this.installPanel.Controls.Add(this.licenseTextBox);
            this.installPanel.Location = new System.Drawing.Point(365, 3);
            this.installPanel.Name = "installPanel";
            this.installPanel.Size = new System.Drawing.Size(121, 172);
            this.installPanel.TabIndex = 1;
            // 
            // installText
            // 
            this.installText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.installText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.installText.Location = new System.Drawing.Point(3, 5);
            this.installText.Multiline = true;
            this.installText.Name = "installText";
            this.installText.ReadOnly = true;
            this.installText.Size = new System.Drawing.Size(34, 64);
            this.installText.TabIndex = 5;
            this.installText.Text = resources.GetString("installText.Text");
            // 
            // installButton
            // 
            this.installButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.installButton.Location = new System.Drawing.Point(43, 31);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(75, 23);
            this.installButton.TabIndex = 4;
            this.installButton.Text = resources.GetString("installButton.Text");
            this.installButton.UseVisualStyleBackColor = true;
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // browseButton
            // 
            this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseButton.Location = new System.Drawing.Point(43, 3);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(75, 23);
            this.browseButton.TabIndex = 4;
            this.browseButton.Text = resources.GetString("browseButton.Text");
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // licenseTextBox
            // 
            this.licenseTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.licenseTextBox.Location = new System.Drawing.Point(3, 75);
            this.licenseTextBox.Multiline = true;
            this.licenseTextBox.Name = "licenseTextBox";
            this.licenseTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.licenseTextBox.Size = new System.Drawing.Size(115, 94);
            this.licenseTextBox.TabIndex = 0;
            this.licenseTextBox.WordWrap = false;
            // 
            // statusPanel
            // 
            this.statusPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statusPanel.Controls.Add(this.statusLabel);
            this.statusPanel.Controls.Add(this.locationPanel);
            this.statusPanel.Controls.Add(this.licenseListView);
            this.statusPanel.Location = new System.Drawing.Point(3, 3);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(356, 172);
            this.statusPanel.TabIndex = 0;
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.Location = new System.Drawing.Point(3, 156);
            this.statusLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(350, 16);
            this.statusLabel.TabIndex = 6;
            // 
            // locationPanel
            // 
            this.locationPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.locationPanel.Controls.Add(this.refreshButton);
            this.locationPanel.Controls.Add(this.browseFolderButton);
            this.locationPanel.Controls.Add(this.locationLabel);
            this.locationPanel.Controls.Add(this.browseFileButton);
            this.locationPanel.Controls.Add(this.locationText);
            this.locationPanel.Location = new System.Drawing.Point(0, 0);
            this.locationPanel.Name = "locationPanel";
            this.locationPanel.Size = new System.Drawing.Size(356, 30);
            this.locationPanel.TabIndex = 6;
            // 
            // refreshButton
            // 
            this.refreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.refreshButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("refreshButton.BackgroundImage")));
            this.refreshButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.refreshButton.Location = new System.Drawing.Point(259, 2);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(28, 26);
            this.refreshButton.TabIndex = 6;
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // browseFolderButton
            // 
            this.browseFolderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseFolderButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("browseFolderButton.BackgroundImage")));
            this.browseFolderButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.browseFolderButton.Location = new System.Drawing.Point(293, 2);
            this.browseFolderButton.Name = "browseFolderButton";
            this.browseFolderButton.Size = new System.Drawing.Size(28, 26);
            this.browseFolderButton.TabIndex = 4;
            this.browseFolderButton.UseVisualStyleBackColor = true;
            this.browseFolderButton.Click += new System.EventHandler(this.browseFolderButton_Click);
            // 
            // locationLabel
            // 
            this.locationLabel.AutoSize = true;
            this.locationLabel.Location = new System.Drawing.Point(1, 8);
            this.locationLabel.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(91, 13);
            this.locationLabel.TabIndex = 1;
            this.locationLabel.Text = resources.GetString("locationLabel.Text");
            // 
            // browseFileButton
            // 
            this.browseFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.browseFileButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("browseFileButton.BackgroundImage")));
            this.browseFileButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.browseFileButton.Location = new System.Drawing.Point(325, 2);
            this.browseFileButton.Name = "browseFileButton";
            this.browseFileButton.Size = new System.Drawing.Size(28, 26);
            this.browseFileButton.TabIndex = 2;
            this.browseFileButton.UseVisualStyleBackColor = true;
            this.browseFileButton.Click += new System.EventHandler(this.browseFileButton_Click);
            // 
            // locationText
            // 
            this.locationText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.locationText.Location = new System.Drawing.Point(98, 5);
            this.locationText.Name = "locationText";
            this.locationText.Size = new System.Drawing.Size(155, 20);
            this.locationText.TabIndex = 0;
            resources.ApplyResources(this.locationText, "locationText");
            this.locationText.TextChanged += new System.EventHandler(this.locationText_TextChanged);
            // 
            // licenseListView
            // 
            this.licenseListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.licenseListView.BackColor = System.Drawing.SystemColors.Window;
            this.licenseListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.featureHeader,
									this.versionHeader,
									this.requiredHeader,
									this.typeHeader,
									this.expiresHeader,
									this.codeHeader});
            this.licenseListView.FullRowSelect = true;
            this.licenseListView.Location = new System.Drawing.Point(3, 31);
            this.licenseListView.Name = "licenseListView";
            this.licenseListView.Size = new System.Drawing.Size(350, 117);
            this.licenseListView.TabIndex = 3;
            this.licenseListView.UseCompatibleStateImageBehavior = false;
            this.licenseListView.View = System.Windows.Forms.View.Details;
            this.licenseListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.licenseListView_ColumnClick);
            // 
            // featureHeader
            // 
            this.featureHeader.Text = resources.GetString("featureHeader.Text");
            this.featureHeader.Width = 100;
            // 
            // versionHeader
            // 
            this.versionHeader.Text = resources.GetString("versionHeader.Text");
            this.versionHeader.Width = 80;
            // 
            // requiredHeader
            // 
            this.requiredHeader.Text = resources.GetString("requiredHeader.Text");
            this.requiredHeader.Width = 80;
            // 
            // typeHeader
            // 
            this.typeHeader.Text = resources.GetString("typeHeader.Text");
            this.typeHeader.Width = 80;
            // 
            // expiresHeader
            // 
            this.expiresHeader.Text = resources.GetString("expiresHeader.Text");
            this.expiresHeader.Width = 100;
            // 
            // codeHeader
            // 
            this.codeHeader.Text = resources.GetString("codeHeader.Text");
            this.codeHeader.Width = 200;
            // 
            // requestButton
            // 
            this.requestButton.Location = new System.Drawing.Point(246, 3);
            this.requestButton.Name = "requestButton";
            this.requestButton.Size = new System.Drawing.Size(75, 23);
            this.requestButton.TabIndex = 2;
            this.requestButton.Text = resources.GetString("requestButton.Text");
            this.requestButton.UseVisualStyleBackColor = true;
            this.requestButton.Click += new System.EventHandler(this.requestButton_Click);
            // 
            // defaultLicenseImages
            // 
            this.defaultLicenseImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("defaultLicenseImages.ImageStream")));
            this.defaultLicenseImages.TransparentColor = System.Drawing.Color.Transparent;
            this.defaultLicenseImages.Images.SetKeyName(0, "license.jpg");
            // 
            // navigationFlowLayoutPanel
            // 
            this.navigationFlowLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.navigationFlowLayoutPanel.Controls.Add(this.statusCheckBox);
            this.navigationFlowLayoutPanel.Controls.Add(this.licenseCheckBox);
            this.navigationFlowLayoutPanel.Controls.Add(this.helpCheckBox);
            this.navigationFlowLayoutPanel.Controls.Add(this.requestButton);
            this.navigationFlowLayoutPanel.Location = new System.Drawing.Point(0, 244);
            this.navigationFlowLayoutPanel.Name = "navigationFlowLayoutPanel";
            this.navigationFlowLayoutPanel.Size = new System.Drawing.Size(700, 31);
            this.navigationFlowLayoutPanel.TabIndex = 7;
            // 
            // statusCheckBox
            // 
            this.statusCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.statusCheckBox.Location = new System.Drawing.Point(3, 3);
            this.statusCheckBox.Name = "statusCheckBox";
            this.statusCheckBox.Size = new System.Drawing.Size(75, 23);
            this.statusCheckBox.TabIndex = 7;
            this.statusCheckBox.Text = resources.GetString("statusCheckBox.Text");
            this.statusCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.statusCheckBox.UseVisualStyleBackColor = true;
            this.statusCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // licenseCheckBox
            // 
            this.licenseCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.licenseCheckBox.Location = new System.Drawing.Point(84, 3);
            this.licenseCheckBox.Name = "licenseCheckBox";
            this.licenseCheckBox.Size = new System.Drawing.Size(75, 23);
            this.licenseCheckBox.TabIndex = 8;
            this.licenseCheckBox.Text = resources.GetString("licenseCheckBox.Text");
            this.licenseCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.licenseCheckBox.UseVisualStyleBackColor = true;
            this.licenseCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // helpCheckBox
            // 
            this.helpCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.helpCheckBox.Location = new System.Drawing.Point(165, 3);
            this.helpCheckBox.Name = "helpCheckBox";
            this.helpCheckBox.Size = new System.Drawing.Size(75, 23);
            this.helpCheckBox.TabIndex = 9;
            this.helpCheckBox.Text = resources.GetString("helpCheckBox.Text");
            this.helpCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.helpCheckBox.UseVisualStyleBackColor = true;
            this.helpCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(711, 247);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 10;
            this.okButton.Text = resources.GetString("okButton.Text");
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // LicenseElmUi
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.navigationFlowLayoutPanel);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.licensePictureBox);
            this.Controls.Add(this.okButton);
            this.Name = "LicenseElmUi";
            this.Size = new System.Drawing.Size(789, 275);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.LicenseElmUi_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.LicenseElmUi_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.licensePictureBox)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.helpPanel.ResumeLayout(false);
            this.helpPanel.PerformLayout();
            this.installPanel.ResumeLayout(false);
            this.installPanel.PerformLayout();
            this.statusPanel.ResumeLayout(false);
            this.locationPanel.ResumeLayout(false);
            this.locationPanel.PerformLayout();
            this.navigationFlowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The list can be filled only once the handle exists, which is not yet true during
        /// construction.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // First real fill of the list with the values the setters stored during construction.
            updateStatus();
        }

        /// <summary>
        /// Loads the native library once per process; later calls do nothing after a success.
        /// </summary>
        private static void loadLibrary()
        {
            // The flag is not locked, so two threads constructing controls at once may both
            // attempt the load.
            if (!libraryLoaded)
            {
                try
                {
                    Platform.loadLibrary("ixtevio");
                    libraryLoaded = true;
                }
                catch (System.Exception e)
                {
                    // Only a warning is logged; the flag stays false, so the next constructed
                    // control tries again.
                    Logger.getLogger(java.lang.Class.FromType(typeof(LicenseElmUi)).getName()).warn("Could not load ixtevio (" + e + ").");
                }
            }
        }

        /// <summary>
        /// Uses the same once-only flag, so it does nothing after any earlier success; calling it
        /// before any control is built makes the constructor's own load do nothing.
        /// </summary>
        public static void loadLibrary(System.String path)
        {
            if (!libraryLoaded)
            {
                try
                {
                    Platform.loadLibrary(path, "ixtevio");
                    libraryLoaded = true;
                }
                catch (System.Exception e)
                {
                    Logger.getLogger(java.lang.Class.FromType(typeof(LicenseElmUi)).getName()).warn("Could not load ixtevio from [" + path + "] (" + e + ").");
                }
            }
        }

        /// <summary>
        /// Uses ELMDIR, else a fixed folder, falling back to the current directory when that folder
        /// does not exist.
        /// </summary>
        private static System.String defaultLocation()
        {
            // An ELMDIR environment variable, when set and non-empty, takes precedence.
            System.String folder = Environment.GetEnvironmentVariable("ELMDIR");
            if (String.IsNullOrEmpty(folder))
            {
                folder = "c:\\tmp";
            }
            if (!Directory.Exists(folder))
            {
                // "." is relative; setLocation turns it into a full path of the current directory.
                folder = ".";
            }
            return folder;
        }

        /// <summary>
        /// Static, so the constructor chain can call it for default arguments before the instance
        /// exists.
        /// </summary>
        private static System.String getStringResource(System.String key)
        {
            // Double-checked so the manager is created only once even with concurrent callers.
            if (lrm[ 0 ] == null)
            {
                // Locks on the array holding the manager; the manager is built at most once.
                lock (lrm)
                {
                    if (lrm[ 0 ] == null)
                    {
                        lrm[ 0 ] = new LocaleResourceManager();
                    }
                }
            }

            // Every lookup uses the same resource name and this class as context; only the key
            // varies.
            return lrm[0].getStringResource(java.lang.Class.FromType(typeof(LicenseElmUi)), "lornevia.util.LicenseElmUiResource", key);
        }

        /// <summary>
        /// One search result: the colon-free MAC address and the adapter description.
        /// </summary>
        private sealed class Adapter
        {
            public System.String address;
            public System.String description;

            public Adapter(System.String address, System.String description)
            {
                // Colons are removed, so "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E".
                this.address = address.Replace(":", "");
                this.description = description;
            }
        }

        /// <summary>
        /// One row's data, built either as a required placeholder or from a read key.
        /// </summary>
        private sealed class Feature
        {
            public System.String name;
            public System.String version;
            public FeatureRequired required;
            public FeatureType type;
            /// <summary>
            /// Days until expiry; negative means expired by that many days, and
            /// UNKNOWN_DAYS_REMAINING marks a placeholder.
            /// </summary>
            public int remaining;
            /// <summary>
            /// Host text shown in the Code column: the AnyHost text, a comma list of host ids, or
            /// empty for placeholders.
            /// </summary>
            public System.String codes;

            public Feature(System.String name, System.String version, FeatureRequired required, FeatureType type, int remaining, System.String codes)
            {
                this.name = name;
                this.version = version;
                this.required = required;
                this.type = type;
                this.remaining = remaining;
                this.codes = codes;
            }
        }

        /// <summary>
        /// Fixed set of instances compared by reference; text is what the Type column shows.
        /// </summary>
        public sealed class FeatureType
        {
            /// <summary>
            /// Only placeholder features built by setRequired use this value.
            /// </summary>
            public static readonly FeatureType Unknown = new FeatureType("Unknown");
            public static readonly FeatureType Permanent = new FeatureType("Permanent");
            public static readonly FeatureType Temporary = new FeatureType("Temporary");
            public static readonly FeatureType Trial = new FeatureType("Trial");
            public readonly System.String text;

            private FeatureType(System.String text)
            {
                this.text = text;
            }
        }

        /// <summary>
        /// Fixed set of instances compared by reference; text is what the Required column shows.
        /// </summary>
        public sealed class FeatureRequired
        {
            /// <summary>
            /// Used for keys that match no row, and for the Feature stored after a key replaces a
            /// row.
            /// </summary>
            public static readonly FeatureRequired No = new FeatureRequired("No");
            public static readonly FeatureRequired Optional = new FeatureRequired("Optional");
            public static readonly FeatureRequired Yes = new FeatureRequired("Yes");
            public readonly System.String text;

            private FeatureRequired(System.String text)
            {
                this.text = text;
            }
        }

        /// <summary>
        /// Carries no data; the four instances are told apart only by reference.
        /// </summary>
        public sealed class BrowseOptions
        {
            public static readonly BrowseOptions None = new BrowseOptions();
            public static readonly BrowseOptions File = new BrowseOptions();
            public static readonly BrowseOptions Folder = new BrowseOptions();
            public static readonly BrowseOptions Both = new BrowseOptions();

            /// <summary>
            /// The private constructor limits the type to the four instances above.
            /// </summary>
            private BrowseOptions()
            { }
        }

        /// <summary>
        /// Compares the text of one column ignoring case, so numbers such as days remaining sort as
        /// text, e.g. "10" before "9".
        /// </summary>
        public class LicenseListViewItemSorter : System.Collections.IComparer
        {
            /// <summary>
            /// Column index into SubItems; 0 is the feature name.
            /// </summary>
            private int column;
            private SortOrder order;
            /// <summary>
            /// Compares the two texts ignoring case.
            /// </summary>
            private System.Collections.CaseInsensitiveComparer comparer;

            public LicenseListViewItemSorter()
            {
                column = 0;
                order = SortOrder.Ascending;
                comparer = new System.Collections.CaseInsensitiveComparer();
            }

            /// <summary>
            /// Every row holds six subitems, so any column index from 0 to 5 is valid for both
            /// items.
            /// </summary>
            public virtual int Compare(System.Object x, System.Object y)
            {
                int result;
                System.Windows.Forms.ListViewItem item1 = (System.Windows.Forms.ListViewItem)x;
                System.Windows.Forms.ListViewItem item2 = (System.Windows.Forms.ListViewItem)y;
                result = (comparer.Compare(item1.SubItems[column].Text, item2.SubItems[column].Text));
                if (order.Equals(SortOrder.Descending))
                {
                    // Descending just negates the ascending result.
                    result *= -1;
                }
                return result;
            }

            public virtual void setColumn(int column)
            {
                // Not range-checked; licenseListView_ColumnClick passes only real column indexes.
                this.column = column;
            }

            public virtual int getColumn()
            {
                return column;
            }

            public virtual void setOrder(SortOrder order)
            {
                this.order = order;
            }

            public virtual SortOrder getOrder()
            {
                return order;
            }
        }

        /// <summary>
        /// Lets the search dialog run the adapter search on this control.
        /// </summary>
        public class AdapterInitializer : java.lang.Runnable
        {
            /// <summary>
            /// The control whose adapter list the search fills.
            /// </summary>
            private LicenseElmUi ui;

            public virtual void run()
            {
                // Nested classes may call the private initializeAdapters; the filled list lands in
                // ui's adapters field.
                ui.initializeAdapters();
            }

            public AdapterInitializer(LicenseElmUi ui)
            {
                this.ui = ui;
            }
        }
    }
}
