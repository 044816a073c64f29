// Stand-in for the MetroFramework UI library (namespaces MetroFramework, MetroFramework.Forms,
// MetroFramework.Controls, MetroFramework.Components), which no package registry serves.
// Thin subclasses of the Windows Forms controls: every Windows Forms member stays available, and
// only the members the program's code sets or calls that Windows Forms lacks are added. Members
// that only change the look store their value. MetroMessageBox shows a plain modal dialog.

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework
{
    /// <summary>
    /// Accent colour of a form, a control or a style manager (only stored).
    /// </summary>
    public enum MetroColorStyle
    {
        Default,
        Yellow
    }

    /// <summary>
    /// Light or dark theme of a control (only stored).
    /// </summary>
    public enum MetroThemeStyle
    {
        Default,
        Light
    }

    /// <summary>
    /// Modal message dialog with one button per choice of <see cref="MessageBoxButtons"/>.
    /// The dialog form is named "MetroMessageBox", its message label "labelMessage" and each
    /// button "button" + its DialogResult (for example "buttonYes").
    /// </summary>
    public static class MetroMessageBox
    {
        /// <summary>
        /// Shows the message modally and returns the DialogResult of the button the user clicked
        /// (Cancel when the dialog is closed without a button).
        /// </summary>
        /// <param name="_owner">Owner of the dialog; not used when null or disposed.</param>
        /// <param name="_message">Text shown in the dialog.</param>
        /// <param name="_title">Title of the dialog.</param>
        /// <param name="_buttons">Choices offered.</param>
        /// <param name="_icon">Kind of message; shown as the matching system icon.</param>
        /// <param name="_height">Height of the dialog in pixels.</param>
        public static DialogResult Show(IWin32Window _owner, string _message, string _title, MessageBoxButtons _buttons, MessageBoxIcon _icon, int _height)
        {
            using (Form dialog = new Form())
            {
                dialog.Name = "MetroMessageBox";
                dialog.Text = _title;
                dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialog.MinimizeBox = false;
                dialog.MaximizeBox = false;
                dialog.ShowInTaskbar = false;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                dialog.Size = new Size(600, _height);

                Label labelMessage = new Label();
                labelMessage.Name = "labelMessage";
                labelMessage.Text = _message;
                labelMessage.Dock = DockStyle.Fill;
                labelMessage.Padding = new Padding(12);

                FlowLayoutPanel panelButtons = new FlowLayoutPanel();
                panelButtons.Name = "panelButtons";
                panelButtons.Dock = DockStyle.Bottom;
                panelButtons.FlowDirection = FlowDirection.RightToLeft;
                panelButtons.Height = 40;

                // The label fills what the icon and the button row leave free.
                dialog.Controls.Add(labelMessage);
                Icon icon = GetSystemIcon(_icon);
                if (icon != null)
                {
                    PictureBox pictureIcon = new PictureBox();
                    pictureIcon.Name = "pictureIcon";
                    pictureIcon.Image = icon.ToBitmap();
                    pictureIcon.SizeMode = PictureBoxSizeMode.CenterImage;
                    pictureIcon.Dock = DockStyle.Left;
                    pictureIcon.Width = 64;
                    dialog.Controls.Add(pictureIcon);
                }
                dialog.Controls.Add(panelButtons);

                // The row flows right to left, so the buttons are added last choice first.
                DialogResult[] results = GetResults(_buttons);
                for (int i = results.Length - 1; i >= 0; i--)
                {
                    Button button = new Button();
                    button.Name = "button" + results[i];
                    button.Text = results[i].ToString();
                    button.DialogResult = results[i];
                    button.TabIndex = i;
                    panelButtons.Controls.Add(button);
                    if (i == 0)
                    {
                        dialog.AcceptButton = button;
                    }
                    if (results[i] == DialogResult.Cancel || results.Length == 1)
                    {
                        dialog.CancelButton = button;
                    }
                }

                Control ownerControl = _owner as Control;
                bool ownerUsable = _owner != null && (ownerControl == null || !ownerControl.IsDisposed);
                return ownerUsable ? dialog.ShowDialog(_owner) : dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The results of the buttons of <paramref name="_buttons"/>, in the order they are shown.
        /// </summary>
        private static DialogResult[] GetResults(MessageBoxButtons _buttons)
        {
            switch (_buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                default:
                    return new[] { DialogResult.OK };
            }
        }

        /// <summary>
        /// The system icon for <paramref name="_icon"/>, or null for <see cref="MessageBoxIcon.None"/>.
        /// </summary>
        private static Icon GetSystemIcon(MessageBoxIcon _icon)
        {
            // Hand, Stop and Error share one value, as do Exclamation and Warning, Asterisk and Information.
            switch (_icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Warning:
                    return SystemIcons.Warning;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                default:
                    return null;
            }
        }
    }
}

namespace MetroFramework.Forms
{
    /// <summary>
    /// Border drawn around a form (only stored).
    /// </summary>
    public enum MetroFormBorderStyle
    {
        None,
        FixedSingle
    }

    /// <summary>
    /// Shadow drawn around a form (only stored).
    /// </summary>
    public enum MetroFormShadowType
    {
        None,
        DropShadow
    }

    /// <summary>
    /// Form with the style properties the program sets.
    /// </summary>
    public class MetroForm : Form
    {
        /// <summary>
        /// The windows of the program are MetroForms: their UI thread starts tracking the key and
        /// mouse state here (stand-in of System.Windows.Input in stubs/WpfInput.cs).
        /// </summary>
        public MetroForm()
        {
            System.Windows.Input.InputStateFilter.EnsureRegistered();
        }

        /// <summary>
        /// Accent colour (only stored).
        /// </summary>
        public MetroColorStyle Style { get; set; }

        /// <summary>
        /// Border drawn around the form (only stored; the window frame follows <see cref="Resizable"/>).
        /// </summary>
        public MetroFormBorderStyle BorderStyle { get; set; }

        /// <summary>
        /// Shadow drawn around the form (only stored).
        /// </summary>
        public MetroFormShadowType ShadowType { get; set; }

        /// <summary>
        /// Whether the user can resize the form: a sizable frame when true, a fixed one when false.
        /// </summary>
        public bool Resizable
        {
            get
            {
                return FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow;
            }
            set
            {
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }
    }
}

namespace MetroFramework.Controls
{
    /// <summary>
    /// Button; also the type of <see cref="MetroTextBox.CustomButton"/>.
    /// </summary>
    public class MetroButton : Button
    {
        /// <summary>
        /// Accent colour (only stored).
        /// </summary>
        public MetroColorStyle Style { get; set; }

        /// <summary>
        /// Theme (only stored).
        /// </summary>
        public MetroThemeStyle Theme { get; set; }

        /// <summary>
        /// Whether the button can take the focus.
        /// </summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    /// <summary>
    /// Label.
    /// </summary>
    public class MetroLabel : Label
    {
    }

    /// <summary>
    /// Check box.
    /// </summary>
    public class MetroCheckBox : CheckBox
    {
    }

    /// <summary>
    /// Track bar; Value, Scroll and ValueChanged come from <see cref="TrackBar"/>.
    /// </summary>
    public class MetroTrackBar : TrackBar
    {
    }

    /// <summary>
    /// Tile: a button.
    /// </summary>
    public class MetroTile : Button
    {
    }

    /// <summary>
    /// Text box with a watermark and a built-in button.
    /// </summary>
    public class MetroTextBox : TextBox
    {
        private readonly MetroButton _customButton = new MetroButton();

        /// <summary>
        /// The text box's built-in button (configured by the designer code, not shown).
        /// </summary>
        public MetroButton CustomButton
        {
            get { return _customButton; }
        }

        /// <summary>
        /// Colour of the watermark text (only stored).
        /// </summary>
        public Color WaterMarkColor { get; set; }

        /// <summary>
        /// Font of the watermark text (only stored).
        /// </summary>
        public Font WaterMarkFont { get; set; }

        /// <summary>
        /// Whether the text box can take the focus.
        /// </summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        /// <summary>
        /// Disposes the built-in button with the text box.
        /// </summary>
        protected override void Dispose(bool _disposing)
        {
            if (_disposing)
            {
                _customButton.Dispose();
            }
            base.Dispose(_disposing);
        }
    }

    /// <summary>
    /// Combo box.
    /// </summary>
    public class MetroComboBox : ComboBox
    {
        /// <summary>
        /// Whether the combo box can take the focus.
        /// </summary>
        public bool UseSelectable
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }
    }

    /// <summary>
    /// Progress bar.
    /// </summary>
    public class MetroProgressBar : ProgressBar
    {
    }

    /// <summary>
    /// Tab control.
    /// </summary>
    public class MetroTabControl : TabControl
    {
    }
}

namespace MetroFramework.Components
{
    /// <summary>
    /// Holds the accent colour for the form it belongs to (only stored); ISupportInitialize
    /// because the designer code brackets its setup with BeginInit/EndInit.
    /// </summary>
    public class MetroStyleManager : Component, ISupportInitialize
    {
        /// <summary>
        /// Creates a style manager and adds it to <paramref name="_container"/>, which disposes it.
        /// </summary>
        public MetroStyleManager(IContainer _container)
        {
            _container.Add(this);
        }

        /// <summary>
        /// The form whose look this manager holds.
        /// </summary>
        public Form Owner { get; set; }

        /// <summary>
        /// Accent colour (only stored).
        /// </summary>
        public MetroColorStyle Style { get; set; }

        /// <summary>
        /// Start of the designer's setup (nothing to do).
        /// </summary>
        public void BeginInit()
        {
        }

        /// <summary>
        /// End of the designer's setup (nothing to do).
        /// </summary>
        public void EndInit()
        {
        }
    }
}
