/*
 * Holds the static state used across the form's partial class: the state enums for the PE and BMS
 * update sequences and the EOL test, their current states, flags, stopwatches, the tab content
 * list and a tooltip. It also provides two helpers that set a button's Enabled flag or a label's
 * text from any thread. Off the UI thread, each helper calls the form's Invoke with a delegate
 * back to itself, so the repeated call runs on the UI thread and takes the direct branch.
 */
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Tabs_Operations;

using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Forms;



using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Channels;
using System.Windows.Forms;

namespace Enable_Tool_NG
{
    internal partial class Form1 : MetroForm
    {
        #region Globals

        private static volatile List<string> _listDatasetEditorVisibleVariables = new List<string>();
        /// <summary>
        /// BmsUpdateStates and PeUpdateStates list the same members in the same order, so their
        /// numeric values match one for one, but they are distinct types and need a cast to
        /// convert.
        /// </summary>
        internal enum BmsUpdateStates
        {
            STOP,
            START,
            SEND_ECU_TO_BOOTLOADER,
            DISCONNECT_BEFORE_BOOTLOADER,
            PROGRAMMING,
            CONNECT_AFTER_PROG,
            MERGE_DATA,
            DISCONNECT_AFTER_MERGE,
            CONNECT_AFTER_MERGE,
            WRITE_SNAPSHOT,
            DISCONNECT_AFTER_SNAPSHOT,
            CONNECT_AFTER_SNAPSHOT,
            CHECK,
            FINISH,
            ERROR
        }
        internal enum PeUpdateStates
        {
            STOP,
            START,
            SEND_ECU_TO_BOOTLOADER,
            DISCONNECT_BEFORE_BOOTLOADER,
            PROGRAMMING,
            CONNECT_AFTER_PROG,
            MERGE_DATA,
            DISCONNECT_AFTER_MERGE,
            CONNECT_AFTER_MERGE,
            WRITE_SNAPSHOT,
            DISCONNECT_AFTER_SNAPSHOT,
            CONNECT_AFTER_SNAPSHOT,
            CHECK,
            FINISH,
            ERROR
        }

        /// <summary>
        /// Both update sequences start at STOP.
        /// </summary>
        private static volatile PeUpdateStates _peUpdateState = PeUpdateStates.STOP;
        private static volatile BmsUpdateStates _bmsUpdateState = BmsUpdateStates.STOP;
        /// <summary>
        /// Placeholder value until a real ECU name is assigned.
        /// </summary>
        private static volatile string _labelEcuName = "ecuNameUndefinded";
        private static volatile string _testFailureInfo = "";
        private static volatile string _eolTestResultString = "";
        private enum EolTestStates
        {
            INIT,
            BOOTLOADER,
            WRITE_LICENSE,
            WRITE_SNAPSHOT,
            CHECK_LICENSE,
            WAIT_ON_ECU_AFTER_SNAPSHOT,
            DYNAMIC_TEST,
            OTP_PROGRAMMING,
            OTP_CHECK,
            PRINT_LABEL,
            EOL_TEST_DONE,
            EOL_TEST_FAILED,
            AUTO_MODE_WAIT,
            EXCEPTION
        }
        private enum DYNAMIC_TEST_RESULTS
        {
            UNDECIDED,
            PASSED,
            FAILED
        }
        /// <summary>
        /// The EOL test sequence starts at INIT.
        /// </summary>
        private static volatile EolTestStates _eolTestStatus = EolTestStates.INIT;
        /// <summary>
        /// Both stopwatches are created stopped; volatile applies to the field reference, not to
        /// the Stopwatch's own state.
        /// </summary>
        private static volatile Stopwatch _stopwatchEolTestTimer = new Stopwatch();
        private static volatile Stopwatch _stopwatchLeerlaufTimer = new Stopwatch();
        private static volatile HashSet<Variable> _eolConfigVariables = new HashSet<Variable>();

        private static volatile bool _clickAllowedOnUserPage = true;
        private static volatile bool _clickAllowedOnReviewEnteredValues = true;
        
        private static volatile List<TabContent> _tabContents = new List<TabContent>();
        /// <summary>
        /// Internal, so other classes in the assembly can read or set the selected tab name.
        /// </summary>
        internal static volatile string CurrentlySelectedTabName = "";

        private static ToolTip toolTip = new ToolTip();

        #endregion Globals

        #region Methods

        #region delegates
        private delegate void SetTextCallback(string _text);
        /// <summary>
        /// These delegate signatures match the helpers below, so each helper can be wrapped and
        /// passed to Invoke.
        /// </summary>
        private delegate void UpdateButtonStateCallback(MetroButton button, bool _state);
        private delegate void UpdateLabelTextCallback(MetroLabel _label, string _text);
        #endregion delegates

        /// <summary>
        /// Enables or disables a button, also when called from another thread than the UI thread
        /// </summary>
        private void UpdateButtonState(MetroButton _button, bool _state)
        {
            // InvokeRequired is true when the caller runs on a thread other than the one that
            // created the button.
            if (_button.InvokeRequired)
            {
                UpdateButtonStateCallback d = new UpdateButtonStateCallback(UpdateButtonState);
                // Invoke blocks until the UI thread has run the delegate, so the state is set when
                // this method returns.
                this.Invoke(d, new object[] { _button, _state });
            }
            else
            {
                _button.Enabled = _state;
            }
        }

        /// <summary>
        /// Sets the text of a label, also when called from another thread than the UI thread
        /// </summary>
        private void UpdateLabelText(MetroLabel _label, string _text)
        {
            if (_label.InvokeRequired)
            {
                UpdateLabelTextCallback d = new UpdateLabelTextCallback(UpdateLabelText);
                // Same pattern as UpdateButtonState: the re-entered call runs on the UI thread and
                // sets the text directly.
                this.Invoke(d, new object[] { _label, _text });
            }
            else
            {
                _label.Text = _text;
            }
        }

        #endregion Methods
    }
}
