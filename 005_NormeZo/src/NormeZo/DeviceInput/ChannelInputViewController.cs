/*
 * Builds and drives one channel's row of WinForms controls: a name label, a graphic-style combo
 * box, a colour button and two check boxes. The channel's display choices live in a serializable
 * ViewProperties object. create must run first, because it fills Properties from an
 * InputDataStorageChannel, creates and positions the controls, hooks their events and takes the
 * next colour from a palette shared by all instances. User edits flow through the private handlers
 * into the set methods, which update Properties and then raise ChannelInputViewControllerEvent for
 * the parent InputDataConnectionView to act on. The parent can also change the combo itself
 * through setLineGraph, guarded by _isInternal so that no event comes back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Helper;

namespace NormeZo.DeviceInput
{
    public class ChannelInputViewController
    {
        // used for generating colors
        public static int _ixInitialColor = 0;

        public System.Windows.Forms.CheckBox _chkSecondaryYAxis;
        public System.Windows.Forms.CheckBox _chkShowValue;
        public System.Windows.Forms.Button _btnColor;
        public System.Windows.Forms.ComboBox _cmbGraphicStyle;
        public System.Windows.Forms.Label _label;

        /// <summary>
        /// Palette of 20 colours handed out in order by create through the static _ixInitialColor,
        /// so consecutive channels of all controllers get different colours until the list wraps.
        /// </summary>
        private Color[] colors = new Color[] {
            Color.Red, Color.FromArgb(255, 255, 128, 0), Color.Lime, Color.Cyan, Color.Blue, Color.Fuchsia,
            Color.FromArgb(255, 192, 0, 0), Color.FromArgb(255, 192, 64, 0), Color.FromArgb(255, 192, 192, 0),Color.FromArgb(255, 0,192,  0),Color.FromArgb(255, 0,192,192), Color.FromArgb(255, 0,  0,192), Color.FromArgb(255,192,  0,192),
            Color.Maroon, Color.FromArgb(255, 128, 64, 0), Color.Olive, 
            Color.Green, Color.Teal, Color.Navy, Color.Purple
    };


        /// <summary>
        /// Display state of this channel; the set methods and the combo handler write it before
        /// raising their event, so handlers can read the new value from here too.
        /// </summary>
        public ViewProperties Properties { get; set; } = new ViewProperties();

        /// <summary>
        /// Set while setLineGraph (or InputDataConnectionView.removeLinegraph) changes the combo
        /// selection itself, so graphicStyleChanged ignores that change and raises no event.
        /// </summary>
        internal bool _isInternal;

        /// <summary>
        /// The parent view is kept so the combo handler can read ParentView.Manager.Prefix and map
        /// a chosen graph entry to its index.
        /// </summary>
        public ChannelInputViewController(InputDataConnectionView view)
        {
            ParentView = view;
        }

        /// <summary>
        /// Event payload; only the property matching the chosen constructor is filled, the others
        /// keep their defaults of false, 0 and Color.Empty.
        /// </summary>
        public class ChannelInputViewControllerEventArgs : EventArgs
        {
            public ChannelInputViewControllerEventArgs(EventType type)
            {
                Type = type;
            }
         public ChannelInputViewControllerEventArgs(EventType type, int ixGraph)
            :this(type)
            {
                GraphIndex = ixGraph;
            }
            public ChannelInputViewControllerEventArgs(EventType type, Color color)
            :this(type)
            {
                Color = color;
            }
            /// <summary>
            /// DoUseSecondaryYAxis is set only for SecondaryYAxis and DoShowValue only for
            /// ShowValue; with any other type the flag is dropped and both stay false.
            /// </summary>
            public ChannelInputViewControllerEventArgs(EventType type, bool doIt)
            :this(type)
            {
                if (type == EventType.SecondaryYAxis)
                {
                    DoUseSecondaryYAxis = doIt;
                }
                if (type == EventType.ShowValue)
                {
                    DoShowValue = doIt;
                }
            }
            public Color Color{get; private set;}
            public int GraphIndex{get; private set;}
            public EventType Type{get; private set;}
            public bool DoUseSecondaryYAxis {get; private set;}
            public bool DoShowValue {get; private set;}

            public enum EventType
            {
                None,
                NewLineGraph,
                NewColor,
                ChangeLineGraph,
                NewNumerical,
                NewBargraph,
                /// <summary>
                /// Raised both for the None entry and for any combo text the handler does not
                /// recognise.
                /// </summary>
                DontShowChannel,
                SecondaryYAxis,
                ShowValue,
            };
        }

        public event EventHandler<ChannelInputViewControllerEventArgs> ChannelInputViewControllerEvent;

        [Serializable]
        public class ViewProperties
        {
            public GraphicStyleType GraphicStyle { get; set; }

            public Color LineColor { get; set; } = Color.Aquamarine;

            public bool IsBargraph
            {
                get { return GraphicStyle == GraphicStyleType.Bargraph; }
            }
            public bool IsLinegraph
            {
                get { return GraphicStyle == GraphicStyleType.Linegraph; }
            }
            public bool IsNumerical
            {
                get { return GraphicStyle == GraphicStyleType.Numerical; }
            }
            /// <summary>
            /// A channel counts as used whenever any style other than None is chosen, numerical
            /// included.
            /// </summary>
            public bool IsUsed
            {
                get { return !(GraphicStyle == GraphicStyleType.None); }
            }
            /// <summary>
            /// Text of the combo entry chosen for the channel; it is reset to null after None or an
            /// unrecognised entry, and setLineGraph sets it for entries picked on the parent's
            /// behalf.
            /// </summary>
            public string SelectedItemText
            {
                get;
                internal set;
            }
            public string UniqueChannelId { get; set; }
            public string UserfriendlyName { get; set; }
            public bool DoUseSecondaryYAxis { get; set; }
            public bool DoShowValue { get; set; }
            public string Category { get; set; }
            public bool IsVisible { get; set; } = true;

            public enum GraphicStyleType
            {
                None, Numerical, Bargraph, Linegraph
            };

            /// <summary>
            /// Field-by-field copy; every member is a value type or a string, so the copy shares no
            /// mutable state with the original.
            /// </summary>
            internal ViewProperties Clone()
            {
                Auxiliary.logprint(11, "ChannelInputViewController.ViewProperties.Clone 000");

                ViewProperties props = new ViewProperties();
                props.GraphicStyle = GraphicStyle;

                // Rebuilding from the ARGB value keeps the colour but drops any known-colour name,
                // so Color's == against, say, Color.Red is false for the copy.
                props.LineColor = Color.FromArgb(LineColor.ToArgb());
                props.SelectedItemText = SelectedItemText;
                props.UniqueChannelId = UniqueChannelId;
                props.UserfriendlyName = UserfriendlyName;
                props.DoUseSecondaryYAxis = DoUseSecondaryYAxis;
                props.DoShowValue = DoShowValue;
                props.Category = Category;
                props.IsVisible = IsVisible;
                return props;
            }
        }
        public string NewItemText{get; internal set;}

        private InputDataConnectionView ParentView{get; set;}

        /// <summary>
        /// Reads the flag that Visibility stores, not the controls' own Visible state.
        /// </summary>
        public bool IsVisible
        {
            get { return this.Properties.IsVisible; }
        }

        /// <summary>
        /// The button is repainted only when isUsed, since setEnabled shows light grey for an
        /// unused channel; the stored colour and the NewColor event apply either way, so the right
        /// colour returns when the row is enabled again.
        /// </summary>
        public void setNewColor(Color newColor, bool isUsed)
        {
            if (isUsed)
                _btnColor.BackColor = newColor;

            this.Properties.LineColor = newColor;

            OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.NewColor, this.Properties.LineColor));
        }

        /// <summary>
        /// Stores the flag before raising SecondaryYAxis, so handlers see the same value in
        /// Properties and in the event arguments.
        /// </summary>
        public void setDoUseSecondYAxis(bool useSecondYAxis)
        {
            this.Properties.DoUseSecondaryYAxis = useSecondYAxis;
            OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.SecondaryYAxis, this.Properties.DoUseSecondaryYAxis));
        }

        public void setDoShowValue(bool doShowValue)
        {
            this.Properties.DoShowValue = doShowValue;
            OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.ShowValue, this.Properties.DoShowValue));
        }

        /// <summary>
        /// Enables or disables the row's inputs together; a disabled colour button shows light grey
        /// and an enabled one the stored LineColor, so the colour survives toggling.
        /// </summary>
        internal void setEnabled(bool isUsed)
        {
            _cmbGraphicStyle.Enabled = isUsed;
            _btnColor.Enabled = isUsed;
            if (!isUsed)
            {
                _btnColor.BackColor = Color.LightGray;
            }
            else
            {
                _btnColor.BackColor = this.Properties.LineColor;
            }
            _chkSecondaryYAxis.Enabled = isUsed;
            _chkShowValue.Enabled = isUsed;
        }

        /// <summary>
        /// Must run before any other member that touches the controls, since they are created here;
        /// the style always starts at None, and isUsed only decides enabling.
        /// </summary>
        internal void create(InputDataStorageChannel channel, int xLocation, int yLocation, int ySize, bool isUsed, string category)
        {
            this.Properties.UniqueChannelId = channel.UniqueID;
            this.Properties.UserfriendlyName = channel.UserfriendlyName;
            this.Properties.GraphicStyle = ViewProperties.GraphicStyleType.None;

            this.Properties.Category = category;

            // The label sits on row yLocation and the other controls one row lower; for example,
            // yLocation 10 and ySize 20 put the label at y 10 and the combo, button and check
            // boxes at y 30, the same layout setYLocation keeps.
            _label = new Label();
            _label.Text = channel.UserfriendlyName;
            _label.Location = new System.Drawing.Point(xLocation, yLocation);
            _label.Size = new System.Drawing.Size(InputDataConnectionView.xLabelNameLength, ySize);

            yLocation += ySize;

            _cmbGraphicStyle = new ComboBox()
            {
                Location = new System.Drawing.Point(xLocation, yLocation),
                Size = new System.Drawing.Size(InputDataConnectionView.xComboGraphicStyleLength, ySize),
            };
            // Entry order gives index 0 None, 1 Numerical and 2 new line graph;
            // graphicStyleChanged matches by text, not by index.
            _cmbGraphicStyle.Items.Add(Resource.S_GraphicStyleNone);
            _cmbGraphicStyle.Items.Add(Resource.S_GraphicStyleNumerical);
            _cmbGraphicStyle.Items.Add(Resource.S_GraphicStyleNewLineGraph);

            // Index 0 is chosen before the handler is attached, so building the row raises no
            // event.
            _cmbGraphicStyle.SelectedIndex = 0;
            _cmbGraphicStyle.SelectedIndexChanged +=  new System.EventHandler(graphicStyleChanged);
            xLocation += InputDataConnectionView.xComboGraphicStyleLength + 10;

            // Takes the next colour from the shared index and wraps after the last one; with 20
            // colours the 20th row leaves the index at 20, which is reset to 0, so the 21st row
            // gets Red again.
            this.Properties.LineColor = colors[_ixInitialColor++];
            Auxiliary.WriteLine(11, $"{this.Properties.UniqueChannelId} [{_ixInitialColor-1}] {this.Properties.LineColor}");
            if (_ixInitialColor == colors.Length)
            {
                _ixInitialColor = 0;
            }
            _btnColor = new Button()
            {
                Location = new System.Drawing.Point(xLocation, yLocation),
                Size = new System.Drawing.Size(InputDataConnectionView.xColorButtonLength, ySize),
                BackColor = this.Properties.LineColor,
            };
            _btnColor.Click +=  new System.EventHandler(colorButtonClick);
            xLocation += InputDataConnectionView.xColorButtonLength + 10;

            // Both check boxes are inset 10 pixels into their slot and made 10 pixels narrower.
            _chkSecondaryYAxis = new CheckBox()
            {
                Location = new System.Drawing.Point(xLocation + 10, yLocation),
                Size = new System.Drawing.Size(InputDataConnectionView.xcheckBtnSecondAxisLength - 10, ySize),
            };
            _chkSecondaryYAxis.CheckedChanged += new System.EventHandler(secondYAxisChanged);
            xLocation += InputDataConnectionView.xcheckBtnSecondAxisLength + 10;

            _chkShowValue = new CheckBox()
            {
                Location = new System.Drawing.Point(xLocation + 10, yLocation),
                Size = new System.Drawing.Size(InputDataConnectionView.xcheckBtnSecondAxisLength - 10, ySize),
            };
            _chkShowValue.CheckedChanged += new System.EventHandler(showValueChanged);
            xLocation += InputDataConnectionView.xcheckBtnShowValueLength + 10;

            {
            Auxiliary.WriteLine(11, "ChannelInputViewController.create 900 : " + _label.Text + " : " + isUsed);
                // Enabling comes last because setEnabled needs the button and check boxes built
                // above.
                setEnabled(isUsed);
            }
        }

        /// <summary>
        /// Selects itemText on the parent's behalf with _isInternal raised around the change so
        /// graphicStyleChanged returns early; only SelectedItemText is updated, not GraphicStyle.
        /// </summary>
        internal void setLineGraph(string itemText)
        {
            this._isInternal = true;
            this._cmbGraphicStyle.SelectedItem = itemText;
            this.Properties.SelectedItemText = itemText;
            this._isInternal = false;
        }

        /// <summary>
        /// The handler is copied to a local first, so a subscriber leaving between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnChannelInputViewControllerEvent(ChannelInputViewControllerEventArgs e)
        {
            EventHandler<ChannelInputViewControllerEventArgs> handler = ChannelInputViewControllerEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// The dialog opens on the current colour and only OK applies a choice; isUsed is passed as
        /// true because the button is clickable only while setEnabled has enabled it.
        /// </summary>
        private void colorButtonClick(object sender, EventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();

            colorDialog.Color = this.Properties.LineColor;
            
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                this.setNewColor(colorDialog.Color, true);
            }
        }

        /// <summary>
        /// sender is the check box this handler was attached to in create.
        /// </summary>
        private void secondYAxisChanged(object sender, EventArgs e)
        {
            this.setDoUseSecondYAxis(((CheckBox)sender).Checked);
        }
        private void showValueChanged(object sender, EventArgs e)
        {
            this.setDoShowValue(((CheckBox)sender).Checked);
        }

        /// <summary>
        /// Maps the combo's selected text to a style, updates Properties, toggles the check boxes
        /// and raises one event; it does nothing while _isInternal is set or when the sender is
        /// another control.
        /// </summary>
        private void graphicStyleChanged(object sender, EventArgs e)
        {
            Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 000 XYZ");
            if (_isInternal)
            {
                Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 999 1 XYZ");
                return;
            }
            if (_cmbGraphicStyle == sender)
            {
                Auxiliary.WriteLine(11, $"ChannelInputViewController.comboBoxIndexChanged 100 : Channel id={this.Properties.UniqueChannelId}, name={this.Properties.UserfriendlyName} : IsUsed={this.Properties.IsUsed} XYZ");

                // The new-line-graph text is tested before the prefix check, so that entry is
                // always handled as a request for a new graph; SelectedItemText is left as it was
                // in this branch.
                if (_cmbGraphicStyle.SelectedItem.ToString() == Resource.S_GraphicStyleNewLineGraph)
                {
                    Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 120 : new line graph");
                    this.Properties.GraphicStyle = ViewProperties.GraphicStyleType.Linegraph;
                    setLineGraphControlSettings(true);
                    OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.NewLineGraph));
                }
                else if (_cmbGraphicStyle.SelectedItem.ToString().StartsWith(ParentView.Manager.Prefix))
                {
                    Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 130 : graph changed "+ _cmbGraphicStyle.SelectedItem.ToString() + " XYZ");
                    this.Properties.GraphicStyle = ViewProperties.GraphicStyleType.Linegraph;
                    this.Properties.SelectedItemText = _cmbGraphicStyle.SelectedItem.ToString();
                    setLineGraphControlSettings(true);
                    int index = ParentView.getIndexFromLineGraphAreaTag(_cmbGraphicStyle.SelectedItem.ToString());
                    OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.ChangeLineGraph, index));
                }
                else if (_cmbGraphicStyle.SelectedItem.ToString() == Resource.S_GraphicStyleNumerical)
                {
                    Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 140 : numerical");
                    this.Properties.GraphicStyle = ViewProperties.GraphicStyleType.Numerical;
                    this.Properties.SelectedItemText = _cmbGraphicStyle.SelectedItem.ToString();
                    setLineGraphControlSettings(false);
                    OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.NewNumerical));
                }
                else if (_cmbGraphicStyle.SelectedItem.ToString() == Resource.S_GraphicStyleNone)
                {
                    Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 140 : dont show");
                    this.Properties.GraphicStyle = ViewProperties.GraphicStyleType.None;
                    this.Properties.SelectedItemText = null;
                    setLineGraphControlSettings(false);
                    OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.DontShowChannel));
                }
                else
                {
                    Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 160 : unknown");
                    this.Properties.GraphicStyle = ViewProperties.GraphicStyleType.None;
                    this.Properties.SelectedItemText = null;
                    setLineGraphControlSettings(false);
                    OnChannelInputViewControllerEvent(new ChannelInputViewControllerEventArgs(ChannelInputViewControllerEventArgs.EventType.DontShowChannel));
                }
            }
            Auxiliary.WriteLine(11, "ChannelInputViewController.comboBoxIndexChanged 999");
        }

        /// <summary>
        /// The secondary-axis and show-value options apply only to line graphs, so they are shown
        /// and enabled only for that style.
        /// </summary>
        private void setLineGraphControlSettings(bool usable)
        {
            this._chkSecondaryYAxis.Visible = usable;
            this._chkSecondaryYAxis.Enabled = usable;
            _chkShowValue.Visible = usable;
            _chkShowValue.Enabled = usable;
        }

        /// <summary>
        /// Hides or shows every control of the row and records the state in Properties, where
        /// IsVisible reads it back.
        /// </summary>
        internal void Visibility(bool isVisible)
        {
            this._cmbGraphicStyle.Visible = isVisible;
            this._btnColor.Visible = isVisible;
            this._chkSecondaryYAxis.Visible = isVisible;
            this._chkShowValue.Visible = isVisible;
            this._label.Visible = isVisible;
            this.Properties.IsVisible = isVisible;
        }

        /// <summary>
        /// Moves the row vertically with the same two-row layout as create, keeping each control's
        /// X position.
        /// </summary>
        internal void setYLocation(int yLocation, int ySize)
        {
            this._label.Location = new System.Drawing.Point(this._label.Location.X, yLocation);

            yLocation += ySize;

            this._cmbGraphicStyle.Location = new System.Drawing.Point(this._cmbGraphicStyle.Location.X, yLocation);
            this._btnColor.Location = new System.Drawing.Point(this._btnColor.Location.X, yLocation);
            this._chkSecondaryYAxis.Location = new System.Drawing.Point(this._chkSecondaryYAxis.Location.X, yLocation);
            this._chkShowValue.Location = new System.Drawing.Point(this._chkShowValue.Location.X, yLocation);
        }
    }
}
