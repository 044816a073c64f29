/*
 * Checks a database for newer tool and software-package versions on a BackgroundWorker, then
 * offers or forces an update by showing release notes and launching an updater executable before
 * exiting the application. Three static flags are the only state shared between the worker's
 * DoWork task, which sets them, and ManualUpdate, which reads them after RunWorkerCompleted fires.
 * The order is SearchForUpdates, then the DoWork task, then the completion handler, then
 * ManualUpdate, and finally CallEnableToolUpdater. Separate helpers move files over SFTP through
 * WinSCP: one uploads a snapshot file to a per-fleet folder, and others pull XML files from
 * subfolders into the temp folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Enable_Tool_NG;
using Enable_Tool_NG.MYSQL_DATA;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.xDialog;
using WinSCP;

namespace Enable_Tool_NG.FTP{
    internal static class UpdateService{
        /// <summary>
        /// These flags start false and are only ever set to true. The worker thread writes them and
        /// the completing thread reads them in ManualUpdate, which is why they are volatile.
        /// </summary>
        private static volatile bool _softwareReleaseUpdateAvailableOnFtp = false;
        private static volatile bool _enableToolUpdateAvailableOnFtp      = false;
        private static volatile bool _forceEnableToolUpdate              = false;
        
        /// <summary>
        /// Returns at once while the check runs on a thread-pool thread. RunWorkerCompleted is
        /// raised on the caller's synchronization context, so when this is called from the WinForms
        /// UI thread the dialogs in ManualUpdate run there.
        /// </summary>
        internal static void SearchForUpdates(){
            var bg_worker_update_installation = new BackgroundWorker{ };
            // set the workfunctions for the new background worker thread
            bg_worker_update_installation.DoWork += backgroundWorkerUpdateInstallation_Task;
            bg_worker_update_installation.RunWorkerCompleted +=
                backgroundWorkerUpdateInstallation_Completed;
            // start the worker thread
            bg_worker_update_installation.RunWorkerAsync();
        }
        
        /// <summary>
        ///     Code that is executed, when a Background Worker is started
        /// </summary>
        private static void backgroundWorkerUpdateInstallation_Task(object        _sender,
                                                                    DoWorkEventArgs _e){
            // Reads the target version from the Session_Setup row keyed by the first Dongle_ID in
            // CryptoDb. If that list is empty, the indexer throws. BackgroundWorker hands that
            // exception to the completion handler as _e.Error.
            var etVersionToCheck =
                    SqlGeneralServices.GetColumnValue("ET_Licenses",
                                                      "Session_Setup",
                                                      "enableToolTargetVersion",
                                                      "Dongle_ID",
                                                      CryptoDb.GetList("Dongle_ID")[0]);
            var sWReleasePackageToCheck =
                    SqlGeneralServices.GetColumnValue("ET_Licenses",
                                                      "Session_Setup",
                                                      "softwareReleasePackageVersion",
                                                      "Dongle_ID",
                                                      CryptoDb.GetList("Dongle_ID")[0]);
            // An empty result from either lookup is treated as no server connection. Returning
            // here leaves _e.Result null, so the completion handler does nothing further.
            if(etVersionToCheck.Equals(string.Empty) || sWReleasePackageToCheck.Equals(string.Empty)){
                WriteDebug.UserMessage(Resources.str_No_server_connection);
                return;
            }
            // Search for ET update
            if(etVersionToCheck != Program.EtVersionString){
                _enableToolUpdateAvailableOnFtp = true;
            }
            // Search for SW update
            if(sWReleasePackageToCheck != CryptoDb.GetString("softwareReleasePackageInstalled")){
                _softwareReleaseUpdateAvailableOnFtp = true;
            }
            // the minimum version of the EE-software, that this version requires os forced to be updated
            if(CryptoDb.GetDouble("minimumRequiredEnableToolVersion") >
               Program.EtVersionDouble){
                // This is a numeric comparison. For example, a minimum of 2.5 against a running
                // 2.4 forces the update, while equal values do not.
                _forceEnableToolUpdate = true;
            }
            // Check for updates, and show dialog if updates are available
            if(_forceEnableToolUpdate || _enableToolUpdateAvailableOnFtp || _softwareReleaseUpdateAvailableOnFtp){
                // ManualUpdate shows message boxes and closes the application, so it runs in
                // RunWorkerCompleted, on the thread that started the check.
                _e.Result = true;
            } else{
                // Reached only when no flag is set, so the user sees the running version as
                // confirmation.
                WriteDebug.UserMessage(Resources.str_Version_check_done_Your_Enable_Tool + " " + Program.EtVersionString);
            }
        }

        /// <summary>
        /// Logs an exception raised in the DoWork task, or shows the update found by it
        /// </summary>
        private static void backgroundWorkerUpdateInstallation_Completed(object                     _sender,
                                                                         RunWorkerCompletedEventArgs _e){
            // Error holds any exception thrown in the DoWork task. Result is set only when at
            // least one update flag was true.
            if(_e.Error != null){
                WriteDebug.DeveloperMessage("Catching in backgroundWorkerUpdateInstallation_Task(): " +
                                            _e.Error);
            } else if(_e.Result != null){
                // Passes the forced flag so ManualUpdate can choose between the OK-only dialog and
                // the Yes/No dialog.
                ManualUpdate(_forceEnableToolUpdate);
            }
        }

        /// <summary>
        /// Release notes are fetched only for the parts whose flags are set. Their versions are
        /// read from CryptoDb keys, not from the values the DoWork task looked up. Called directly,
        /// this method uses whatever flags an earlier check left behind.
        /// </summary>
        internal static void ManualUpdate(bool _forcedUpdate){
            // getting release notes
            var etReleaseNotes = "";
            var sWReleaseNotes = "";
            if(_enableToolUpdateAvailableOnFtp){
                etReleaseNotes = GetReleaseNotesEnableTool(CryptoDb.GetString("enableToolTargetVersion"));
            }
            if(_softwareReleaseUpdateAvailableOnFtp){
                sWReleaseNotes =
                        GetReleaseNotesSoftware(CryptoDb.GetString("softwareReleasePackageVersion"));
            }
            WriteDebug.UserMessage(Resources.str_new_version_of_Enable_Tool_is);
            if(_forcedUpdate){
                // For the role string "911" the logged message calls this developer mode. Both the
                // dialog and the updater are skipped, so the application keeps running.
                if(SessionSetup.getCurrentUserRole().Equals("911")){
                    WriteDebug.UserMessage("Skipping forced update dialog in developer mode");
                } else{
                    {
                        // The dialog result is not used. The OK box only explains the forced
                        // update, and the updater is launched right after whatever the user
                        // clicks.
                        Messagebox.AskQuestion(
                                               etReleaseNotes + "\n" +
                                               sWReleaseNotes + "\n",
                                               Resources.str_forced_update_Your_version_of_Enable_Tool_is_out_of_date,
                                               MessageBoxButtons.OK, MessageBoxIcon.Asterisk
                                              );
                    } // explain user that update is forced
                    CallEnableToolUpdater();
                }
            } else{
                if(SessionSetup.getCurrentUserRole().Equals("911")){
                    WriteDebug.UserMessage("Skipping update dialog in developer mode");
                } else{
                    var userDecision = Messagebox.AskQuestion(
                                                               etReleaseNotes + "\n" +
                                                               sWReleaseNotes + "\n" +
                                                               Resources.str_Do_you_want_to_continue,
                                                               Resources.str_Update_available,
                                                               MessageBoxButtons.YesNo,
                                                               MessageBoxIcon.Asterisk);
                    // The updater also runs when the static forced flag is set, even if the user
                    // answered No.
                    if(userDecision == DialogResult.Yes || _forceEnableToolUpdate){
                        CallEnableToolUpdater();
                    }
                }
            }
        }

        /// <summary>
        /// Performs two lookups in ReleaseNotesEnableTool keyed by ET_Version: the notes column
        /// named by the UI language, and the release date. For version 3.2 the result is "V3.2
        /// (&lt;date&gt;):\n&lt;notes&gt;". A missing value, a null or any exception yields the
        /// fallback text, so callers never see an exception.
        /// </summary>
        private static string GetReleaseNotesEnableTool(string _etVersion){
            try{
                var releaseNotes =
                        SqlGeneralServices.GetColumnValue("ET_Licenses",
                                                          "ReleaseNotesEnableTool",
                                                          Program.ResourceFileLanguage,
                                                          "ET_Version",
                                                          _etVersion);
                var releaseDate =
                        SqlGeneralServices.GetColumnValue("ET_Licenses",
                                                          "ReleaseNotesEnableTool",
                                                          "releaseDate",
                                                          "ET_Version",
                                                          _etVersion);
                if(releaseNotes.Equals("") || releaseDate.Equals("")){
                    return "No release notes were found for Enable-Tool V" + _etVersion + "\n";
                }
                return "V" + _etVersion + " (" + releaseDate + "):\n" + releaseNotes;
            } catch(Exception ex){
                WriteDebug.DeveloperMessage("Catching in getReleaseNotesEnableTool(): " +
                                            ex);
            }
            return "No release notes were found for Enable-Tool V" + _etVersion + "\n";
        }

        /// <summary>
        /// Mirrors GetReleaseNotesEnableTool but uses the ReleaseNotesSoftware table keyed by
        /// softwareReleasePackage. It returns "V&lt;package&gt; (&lt;date&gt;):\n&lt;notes&gt;" or
        /// the fallback text, and never throws.
        /// </summary>
        private static string GetReleaseNotesSoftware(string _softwareReleasePackage){
            try{
                var releaseNotes =
                        SqlGeneralServices.GetColumnValue("ET_Licenses",
                                                          "ReleaseNotesSoftware",
                                                          Program.ResourceFileLanguage,
                                                          "softwareReleasePackage",
                                                          _softwareReleasePackage);
                var releaseDate =
                        SqlGeneralServices.GetColumnValue("ET_Licenses",
                                                          "ReleaseNotesSoftware",
                                                          "releaseDate",
                                                          "softwareReleasePackage",
                                                          _softwareReleasePackage);
                if(releaseNotes.Equals("") || releaseDate.Equals("")){
                    return "No release notes were found for software release package " + _softwareReleasePackage + "\n";
                }
                return "V" + _softwareReleasePackage + " (" + releaseDate + "):\n" + releaseNotes;
            } catch(Exception ex){
                WriteDebug.DeveloperMessage("Catching in getReleaseNotesEnableTool(): " +
                                            ex);
            }
            return "No release notes were found for software release package " + _softwareReleasePackage + "\n";
        }

        /// <summary>
        /// Looks for the updater in the process's current working directory, which need not be the
        /// executable's folder. If the file is absent, nothing is started but the application still
        /// exits.
        /// </summary>
        internal static void CallEnableToolUpdater(){
            var latestUpdaterOnFile =
                    Path.Combine(Directory.GetCurrentDirectory(), "Enable_Tool_Updater.exe");
            if(File.Exists(latestUpdaterOnFile)){
                System.Diagnostics.Process.Start(latestUpdaterOnFile);
            }
            // The application closes, whichever of its forms is active, so the updater can
            // replace it.
            Application.Exit();
        }
    }

    internal static class Upload{
        /// <summary>
        ///     Uploads the snapshop FTP.
        /// </summary>
        /// <param name="_fileWithPath">The file with path.</param>
        /// <returns></returns>
        internal static bool UploadSnapshopFtp(string _fileWithPath){
            // Returns true when the upload is switched off or succeeds, and false after any
            // exception, which is only logged.
            try{
                // With uploads off, the local file is deleted instead of sent. If it still exists
                // after File.Delete, it is added to CorruptFilesList, and the method still returns
                // true.
                if(!CryptoDb.GetBool("uploadInstantSnapshotFtp")){
                    WriteDebug.DeveloperMessage("uploadInstantSnapshotFtp set to false --> skipping upload to FTP and deleting file");
                    if(File.Exists(_fileWithPath) && _fileWithPath != null){
                        File.Delete(_fileWithPath);
                        if(File.Exists(_fileWithPath)){
                            UploadLifeCycleData.CorruptFilesList.Add(_fileWithPath);
                        }
                    }
                    return true;
                }
                // The remote folder is the base path followed by the fleet name and a slash, so
                // the base value must already end with a separator; for example "base/" plus
                // "fleet" gives "base/fleet/".
                var targetFolder = CryptoDb.GetString("ftpBaseUploads") +
                                   CryptoDb.GetString("fleetName") + "/";
                // With SshHostKeyFingerprint set, WinSCP refuses to connect when the server's host
                // key does not match the stored fingerprint.
                var sessionOptions = new SessionOptions{
                        Protocol = Protocol.Sftp,
                        HostName = CryptoDb.GetString("sftpServer"),
                        UserName = CryptoDb.GetString("sftpUsername"),
                        Password = CryptoDb.GetString("sftpPassword"),
                        SshHostKeyFingerprint =
                                CryptoDb.GetString("sftpSshFingerprint")
                };

                // WinSCP.exe must already be in the temp folder. DisableVersionCheck skips
                // WinSCP's check that the executable matches the assembly version. The using block
                // disposes the session, which closes the connection on both success and exception.
                WinSCP.Session session = new WinSCP.Session { DisableVersionCheck = true, ExecutablePath = Program.GetTempFolder() +  "\\WinSCP.exe" };
                using(session){
                    // Connect
                    session.Open(sessionOptions);
                    var transferOptions = new TransferOptions{
                            TransferMode = TransferMode.Binary
                    };

                    TransferOperationResult transferResult = null;
                    var startTime = DateTime.Now;

                    // Only the last level of the path is created, so the base folder must already
                    // exist on the server.
                    if(!session.FileExists(targetFolder)){
                        session.CreateDirectory(targetFolder);
                    }
                    // The third argument (remove) is true, so WinSCP deletes the local file after
                    // a successful transfer. Check throws on the first failed transfer, which
                    // lands in the catch block and makes the method return false.
                    transferResult = session.PutFiles(_fileWithPath, targetFolder, true, transferOptions);
                    transferResult.Check();
                    var uploadDuration = DateTime.Now - startTime;
                    // Print results
                    foreach(TransferEventArgs transfer in transferResult.Transfers){
                        // Writes one line per transferred file, and each line reports the same
                        // total elapsed time for the whole PutFiles call.
                        WriteDebug.DeveloperMessage("FTP upload finished in " +
                                                    uploadDuration.TotalSeconds.ToString(System.Globalization
                                                                                                .CultureInfo.InvariantCulture) +
                                                    " seconds");
                    }
                }
                return true;
            } catch(Exception e){
                WriteDebug.DeveloperMessage("Catching in UploadSnapshopFtp(): " +
                                            e);
            }
            return false;
        }
    }

    internal static class Download{
        /// <summary>
        ///     Downloads the variables XML.
        /// </summary>
        /// <param name="_swVersion">The sw version.</param>
        /// <returns></returns>
        internal static string DownloadVariablesXml(string _swVersion){
            // Returns the name of the downloaded file, which is relative to the temp folder. It
            // returns an empty string in offline mode, when no file matches, or after an error.
            try{
                if(!Program.OfflineMode){
                    WriteDebug.UserMessage(Resources.str_Connecting_to_server);
                    // The expected remote layout is XML/<subfolder>/<files>. Each entry listed
                    // under XML/ is treated as a subfolder and listed in turn.
                    var targetFolder = CryptoDb.GetString("ftpBaseSoftwareReleases") + "XML/";
                    var sessionOptions = new SessionOptions{
                            Protocol              = Protocol.Sftp,
                            HostName              = CryptoDb.GetString("sftpServer"),
                            UserName              = CryptoDb.GetString("sftpUsername"),
                            Password              = CryptoDb.GetString("sftpPassword"),
                            SshHostKeyFingerprint = CryptoDb.GetString("sftpSshFingerprint")
                    };
                    WinSCP.Session session = new WinSCP.Session { DisableVersionCheck = true, ExecutablePath = Program.GetTempFolder() + "\\WinSCP.exe" };
                    using(session){
                        session.Open(sessionOptions);
                        var transferOptions = new TransferOptions{
                                TransferMode = TransferMode.Binary
                        };
                        var targetFoldersFtp = session.ListDirectory(targetFolder);
                        foreach(RemoteFileInfo dirListingEntityFtp in targetFoldersFtp.Files){
                            var subfolder = dirListingEntityFtp.Name;
                            // loop subfolders
                            var filesInSubfolderFtp = session.ListDirectory(targetFolder + "/" + subfolder);
                            foreach(RemoteFileInfo fileEntryInFtp in filesInSubfolderFtp.Files){
                                // The name must end in "V" and the version, so "V1.2.xml" does not
                                // match "V11.2.xml". The first match in listing order wins and ends
                                // the search.
                                if(!fileEntryInFtp.Name.EndsWith("V" + _swVersion + ".xml")){
                                    continue;
                                }
                                var localDirToSave = Program.GetTempFolder() + "\\";
                                var remoteFile     = targetFolder + subfolder + "/" + fileEntryInFtp.Name;
                                WriteDebug.UserMessage(Resources.str_Downloading_SW + " " + _swVersion);
                                // The third argument (remove) is false, so the remote copy is
                                // kept. The file lands in the temp folder under its remote name.
                                var       transferResult = session.GetFiles(remoteFile, localDirToSave, false, transferOptions);
                                transferResult.Check();
                                return fileEntryInFtp.Name;
                            }
                        }
                        // Reached only after every subfolder was searched without a match. The
                        // method then falls through and returns an empty string.
                        WriteDebug.DeveloperMessage("FTP download finished");
                    }
                }
            } catch(Exception ex){
                WriteDebug.DeveloperMessage("Catching in downloadVariablesXml(): " +
                                            ex);
                WriteDebug.UserMessage(Resources.str_Download_error);
            }
            return "";
        }

        /// <summary>
        ///     Downloads all A2lXml.
        /// </summary>
        internal static void DownloadAllA2lXml(){
            // Walks the same XML/<subfolder> layout as DownloadVariablesXml but downloads every
            // matching file into the temp folder. The first failed transfer throws, which stops
            // all remaining downloads, and the error is only logged and shown to the user.
            try{
                if(!Program.OfflineMode){
                    WriteDebug.UserMessage(Resources.str_Connecting_to_server);
                    var targetFolder = CryptoDb.GetString("ftpBaseSoftwareReleases") +
                                       "XML/";
                    var sessionOptions = new SessionOptions{
                            Protocol = Protocol.Sftp,
                             HostName = CryptoDb.GetString("sftpServer"),
                             UserName = CryptoDb.GetString("sftpUsername"),
                             Password = CryptoDb.GetString("sftpPassword"),
                             SshHostKeyFingerprint =
                                    CryptoDb.GetString("sftpSshFingerprint")
                    };
                    WinSCP.Session session = new WinSCP.Session { DisableVersionCheck = true, ExecutablePath = Program.GetTempFolder() + "\\WinSCP.exe" };
                    using(session){
                        // Connect
                        session.Open(sessionOptions);
                        var transferOptions = new TransferOptions{
                                TransferMode = TransferMode.Binary
                        };
                        var targetFoldersFtp = session.ListDirectory(targetFolder);
                        foreach(RemoteFileInfo dirListingEntityFtp in targetFoldersFtp.Files){
                            var subfolder = dirListingEntityFtp.Name;
                            // loop subfolders
                            var filesInSubfolderFtp = session.ListDirectory(targetFolder + "/" + subfolder);
                            foreach(RemoteFileInfo fileEntryInFtp in filesInSubfolderFtp.Files){
                                // This is a substring test rather than an ending test, so a name
                                // such as "a.xml.bak" also matches.
                                if(fileEntryInFtp.Name.Contains(".xml")){
                                    var localDirToSave = Program.GetTempFolder() + "\\";
                                    var remoteFile     = targetFolder + subfolder + "/" + fileEntryInFtp.Name;
                                    // Shows the name with ".xml" removed; for example, "V1.2.xml"
                                    // is shown as "V1.2".
                                    WriteDebug.UserMessage(Resources.str_Downloading_SW + " " +
                                                           fileEntryInFtp.Name.Replace(".xml", ""));
                                    // download location
                                    var transferResult = session.GetFiles(remoteFile, localDirToSave, false,
                                                                          transferOptions);
                                    transferResult.Check();
                                }
                            }
                        }
                        WriteDebug.DeveloperMessage("FTP download finished");
                    }
                }
            } catch(Exception ex){
                WriteDebug.DeveloperMessage("Catching in downloadVariablesXml(): " +
                                            ex);
                WriteDebug.UserMessage(Resources.str_Download_error);
            }
        }
    }
}
