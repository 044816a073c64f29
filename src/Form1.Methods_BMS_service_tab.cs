using System;
using System.IO;
using System.Windows.Forms;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;

namespace Enable_Tool_NG
{
    partial class Form1
    {
        /// <summary>
        /// Function that handles user controls on tab "Service" when "BMS tab" is selected
        /// </summary>
        private void BMS_Service_Tab_Handler()
        {
            // Called repeatedly; while an update runs, each call moves the BMS state machine on by
            // one step.
            if (bmsUpdateTaskAlreadyRunning)
            {
                buttonBmsUpdateSelectFirmware.Enabled = false;
                buttonBmsUpdateSelectSnapshot.Enabled = false;
                BmsUpdate();
            }
            else
            {
                UpdateBmsServiceTab();
                buttonBmsUpdateSelectFirmware.Enabled = true;
                buttonBmsUpdateSelectSnapshot.Enabled = true;
                // Start is enabled only when both files exist, so BmsUpdate can assume both paths
                // point to real files.
                if (File.Exists(LabelBmsUpdateFirmware.Text) && File.Exists(LabelBmsUpdateSnapshot.Text))
                {
                    buttonBmsUpdateStart.Enabled = true;
                }
                else
                {
                    buttonBmsUpdateStart.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Event that shows EEF files as default
        /// </summary>
        private void buttonBmsUpdateSelectFirmware_Click(object _sender, EventArgs _e)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_eff_files_eef_eef,
                FilterIndex = 1,
                Multiselect = false
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The file path, not its folder, is stored as the working directory.
                Program.UserWorkingDirectory = dialog.FileName;
                LabelBmsUpdateFirmware.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Event that shows PNP files as default
        /// </summary>
        private void buttonBmsUpdateSelectSnapshot_Click(object _sender, EventArgs _e)
        {
            var dialog = new OpenFileDialog
            {
                InitialDirectory = Program.UserWorkingDirectory,
                Filter = Resources.str_Snaphot_files,
                FilterIndex = 1,
                Multiselect = false
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Program.UserWorkingDirectory = dialog.FileName;
                LabelBmsUpdateSnapshot.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Function to handle BMS snapshot menu - when button clicked
        /// </summary>
        private void buttonBmsUpdateStart_Click(object _sender, EventArgs _e)
        {
            if (bmsUpdateTaskAlreadyRunning == false)
            {
                DialogResult result = DialogResult.Abort;
                // This role skips the confirmation dialog.
                if (SessionSetup.getCurrentUserRole().Equals("911"))
                {
                    result = DialogResult.OK;
                }
                else
                {
                    result = Messagebox.AskQuestion(
                        Resources.str_Warning_Your_are_going_to_update_the,
                        Resources.str_Warning,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning);
                }
                if (result == DialogResult.OK)
                {
                    // State and merge fields are reset before the flag is set, so the first step
                    // starts clean.
                    SetBmsUpdateState(BmsUpdateStates.STOP);
                    _bmsUpdateHwid = "";
                    mergeDatasetId1 = "";
                    mergeDatasetId2 = "";
                    mergeDatasetId3 = "";
                    mergeDatasetId4 = "";
                    mergeDatasetSerialnumber = "";
                    UpdateButtonState(buttonBmsUpdateSelectFirmware, false);
                    UpdateButtonState(buttonBmsUpdateSelectSnapshot, false);
                    UpdateButtonState(buttonBmsUpdateStart, false);
                    // Setting this flag is what starts the update; the handler calls BmsUpdate
                    // while it is set.
                    bmsUpdateTaskAlreadyRunning = true;
                }
                else
                {
                    bmsUpdateTaskAlreadyRunning = false;
                }
            }
            else
            {
                //Shouldn't be possible to start the update while another update is active. But just in case...
                WriteDebug.UserMessage("BMS update already running in state: " + _bmsUpdateState.ToString());
            }
        }

        /// <summary>
        /// Set BMS update state
        /// </summary>
        /// <param name="_newState">New state</param>
        private void SetBmsUpdateState(BmsUpdateStates _newState)
        {
            _bmsUpdateState = _newState;
            // Each state change restarts the timer, so every timeout counts from entering that
            // state.
            _stopwatchgeneralTimeout.Restart();

            switch (_newState)
            {
                case BmsUpdateStates.STOP:
                    // Values are in milliseconds. Programming and reconnecting after programming
                    // get 60 s because flashing takes longer; STOP gets 1 s.
                    _stateTimeout = 1000;
                    break;
                case BmsUpdateStates.START:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.SEND_ECU_TO_BOOTLOADER:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.PROGRAMMING:
                    _stateTimeout = 60000;
                    break;
                case BmsUpdateStates.DISCONNECT_BEFORE_BOOTLOADER:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CONNECT_AFTER_PROG:
                    _stateTimeout = 60000;
                    break;
                case BmsUpdateStates.MERGE_DATA:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.WRITE_SNAPSHOT:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CHECK:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.FINISH:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.ERROR:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.DISCONNECT_AFTER_MERGE:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CONNECT_AFTER_MERGE:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.DISCONNECT_AFTER_SNAPSHOT:
                    _stateTimeout = 10000;
                    break;
                case BmsUpdateStates.CONNECT_AFTER_SNAPSHOT:
                    _stateTimeout = 10000;
                    break;
                default:
                    // A new state added to the enum without a timeout here throws an exception
                    // instead of keeping the old timeout.
                    throw new ArgumentOutOfRangeException(nameof(_newState), _newState, null);
            }
        }


    }
}
