// Stand-in for the WinSCP .NET assembly (namespace WinSCP), with the members src/FTP/FTP_conditional.cs
// uses. No WinSCP executable is run: the SFTP work is handed to the NuGet package SSH.NET 2020.0.2
// (Renci.SshNet.SftpClient).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Enable_Tool_NG;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace WinSCP
{
    /// <summary>
    /// The protocol of a session. Only SFTP is served.
    /// </summary>
    public enum Protocol
    {
        Sftp
    }

    /// <summary>
    /// The transfer mode of a transfer. SFTP through SSH.NET always copies the bytes unchanged.
    /// </summary>
    public enum TransferMode
    {
        Binary
    }

    /// <summary>
    /// Where and as whom a session connects.
    /// </summary>
    public sealed class SessionOptions
    {
        /// <summary>
        /// The protocol; only Sftp exists.
        /// </summary>
        public Protocol Protocol { get; set; }

        /// <summary>
        /// The server name or address (port 22).
        /// </summary>
        public string HostName { get; set; }

        /// <summary>
        /// The login name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The login password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The expected host key fingerprint, "[type] [bits] fingerprint": the fingerprint is either
        /// the MD5 of the host key as colon-separated hex ("ssh-rsa 2048 a1:b2:...") or the SHA-256
        /// of the host key in base64 ("ssh-ed25519 255 AbC..."). When empty, any host key is taken.
        /// </summary>
        public string SshHostKeyFingerprint { get; set; }
    }

    /// <summary>
    /// Options of a transfer.
    /// </summary>
    public sealed class TransferOptions
    {
        /// <summary>
        /// The transfer mode; SFTP copies the bytes unchanged in any case.
        /// </summary>
        public TransferMode TransferMode { get; set; }
    }

    /// <summary>
    /// One file that was transferred (the caller only counts them).
    /// </summary>
    public sealed class TransferEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The outcome of PutFiles or GetFiles: the files that were transferred and the errors met.
    /// </summary>
    public sealed class TransferOperationResult
    {
        private readonly List<TransferEventArgs> _transfers = new List<TransferEventArgs>();
        private readonly List<string> _failures = new List<string>();

        /// <summary>
        /// The files that were transferred.
        /// </summary>
        public ReadOnlyCollection<TransferEventArgs> Transfers
        {
            get { return _transfers.AsReadOnly(); }
        }

        /// <summary>
        /// Throws when any file of the operation failed, with the first error as message.
        /// </summary>
        public void Check()
        {
            if (_failures.Count > 0)
            {
                throw new InvalidOperationException(_failures[0]);
            }
        }

        /// <summary>
        /// Records a transferred file.
        /// </summary>
        internal void AddTransfer()
        {
            _transfers.Add(new TransferEventArgs());
        }

        /// <summary>
        /// Records a failure.
        /// </summary>
        internal void AddFailure(string _message)
        {
            _failures.Add(_message);
        }
    }

    /// <summary>
    /// One entry of a remote directory listing.
    /// </summary>
    public sealed class RemoteFileInfo
    {
        /// <summary>
        /// Makes an entry.
        /// </summary>
        internal RemoteFileInfo(string _name)
        {
            Name = _name;
        }

        /// <summary>
        /// The entry's name, without its folder.
        /// </summary>
        public string Name { get; }
    }

    /// <summary>
    /// A remote directory listing.
    /// </summary>
    public sealed class RemoteDirectoryInfo
    {
        /// <summary>
        /// Makes a listing.
        /// </summary>
        internal RemoteDirectoryInfo(IList<RemoteFileInfo> _files)
        {
            Files = new ReadOnlyCollection<RemoteFileInfo>(_files);
        }

        /// <summary>
        /// The entries of the directory, without "." and "..".
        /// </summary>
        public ReadOnlyCollection<RemoteFileInfo> Files { get; }
    }

    /// <summary>
    /// An SFTP session, carried by an SSH.NET SftpClient.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private SftpClient _client;

        /// <summary>
        /// Stored only: no WinSCP executable is used.
        /// </summary>
        public bool DisableVersionCheck { get; set; }

        /// <summary>
        /// Stored only: no WinSCP executable is used.
        /// </summary>
        public string ExecutablePath { get; set; }

        /// <summary>
        /// Connects with user name and password, and refuses a host key that does not match
        /// SshHostKeyFingerprint.
        /// </summary>
        /// <param name="_sessionOptions">Server, login and expected host key.</param>
        public void Open(SessionOptions _sessionOptions)
        {
            if (_client != null)
            {
                throw new InvalidOperationException("Session is already opened");
            }
            var expected = _sessionOptions.SshHostKeyFingerprint;
            var hostKeyRefused = false;
            var client = new SftpClient(_sessionOptions.HostName, _sessionOptions.UserName, _sessionOptions.Password);
            client.HostKeyReceived += (_sender, _e) =>
            {
                _e.CanTrust = HostKeyMatches(expected, _e);
                hostKeyRefused = !_e.CanTrust;
            };
            try
            {
                client.Connect();
            }
            catch (Exception)
            {
                client.Dispose();
                if (hostKeyRefused)
                {
                    WriteDebug.DeveloperMessage("SFTP host key of " + _sessionOptions.HostName + " does not match " + expected);
                    throw new InvalidOperationException("Host key of " + _sessionOptions.HostName + " does not match the expected fingerprint " + expected);
                }
                throw;
            }
            _client = client;
        }

        /// <summary>
        /// Tells whether a remote file or folder exists.
        /// </summary>
        public bool FileExists(string _path)
        {
            return OpenClient().Exists(_path);
        }

        /// <summary>
        /// Creates one remote folder.
        /// </summary>
        public void CreateDirectory(string _path)
        {
            OpenClient().CreateDirectory(_path);
        }

        /// <summary>
        /// Lists a remote folder.
        /// </summary>
        public RemoteDirectoryInfo ListDirectory(string _path)
        {
            var entries = OpenClient().ListDirectory(_path)
                                      .Where(_entry => _entry.Name != "." && _entry.Name != "..")
                                      .Select(_entry => new RemoteFileInfo(_entry.Name))
                                      .ToList();
            return new RemoteDirectoryInfo(entries);
        }

        /// <summary>
        /// Uploads a local file. A remote path ending with "/" (or naming an existing folder) is a
        /// folder that gets the file under its local name; otherwise it is the target file name.
        /// </summary>
        /// <param name="_localPath">The local file.</param>
        /// <param name="_remotePath">The remote folder or file.</param>
        /// <param name="_remove">Deletes the local file after a successful transfer.</param>
        /// <param name="_options">Transfer options.</param>
        public TransferOperationResult PutFiles(string _localPath, string _remotePath, bool _remove, TransferOptions _options)
        {
            var client = OpenClient();
            var result = new TransferOperationResult();
            var target = _remotePath;
            if (_remotePath.EndsWith("/") || (client.Exists(_remotePath) && client.GetAttributes(_remotePath).IsDirectory))
            {
                target = _remotePath.TrimEnd('/') + "/" + Path.GetFileName(_localPath);
            }
            try
            {
                using (var stream = File.OpenRead(_localPath))
                {
                    client.UploadFile(stream, target, true);
                }
                result.AddTransfer();
                if (_remove)
                {
                    File.Delete(_localPath);
                }
            }
            catch (Exception ex)
            {
                result.AddFailure("Upload of " + _localPath + " to " + target + " failed: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Downloads a remote file. A local path ending with "\" or "/" (or naming an existing
        /// folder) is a folder that gets the file under its remote name; otherwise it is the target
        /// file name.
        /// </summary>
        /// <param name="_remotePath">The remote file.</param>
        /// <param name="_localPath">The local folder or file.</param>
        /// <param name="_remove">Deletes the remote file after a successful transfer.</param>
        /// <param name="_options">Transfer options.</param>
        public TransferOperationResult GetFiles(string _remotePath, string _localPath, bool _remove, TransferOptions _options)
        {
            var client = OpenClient();
            var result = new TransferOperationResult();
            var target = _localPath;
            if (_localPath.EndsWith("\\") || _localPath.EndsWith("/") || Directory.Exists(_localPath))
            {
                var remoteName = _remotePath.Substring(_remotePath.LastIndexOf('/') + 1);
                target = Path.Combine(_localPath.TrimEnd('\\', '/'), remoteName);
            }
            try
            {
                using (var stream = File.Create(target))
                {
                    client.DownloadFile(_remotePath, stream);
                }
                result.AddTransfer();
                if (_remove)
                {
                    client.DeleteFile(_remotePath);
                }
            }
            catch (Exception ex)
            {
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                result.AddFailure("Download of " + _remotePath + " to " + target + " failed: " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Disconnects and releases the connection.
        /// </summary>
        public void Dispose()
        {
            if (_client == null)
            {
                return;
            }
            if (_client.IsConnected)
            {
                _client.Disconnect();
            }
            _client.Dispose();
            _client = null;
        }

        /// <summary>
        /// The connected client; throws when Open has not succeeded.
        /// </summary>
        private SftpClient OpenClient()
        {
            if (_client == null)
            {
                throw new InvalidOperationException("Session is not opened");
            }
            return _client;
        }

        /// <summary>
        /// Compares the host key SSH.NET received with the expected fingerprint: colon hex is
        /// compared with the MD5 of the key, anything else with the base64 SHA-256 of the key.
        /// An empty expectation takes any key.
        /// </summary>
        /// <param name="_expected">"[type] [bits] fingerprint" as in SessionOptions.</param>
        /// <param name="_hostKey">The received host key.</param>
        internal static bool HostKeyMatches(string _expected, HostKeyEventArgs _hostKey)
        {
            if (string.IsNullOrWhiteSpace(_expected))
            {
                return true;
            }
            var fingerprint = _expected.Trim().Split(' ').Last();
            if (fingerprint.Contains(":"))
            {
                var md5 = string.Join(":", _hostKey.FingerPrint.Select(_b => _b.ToString("x2")));
                return string.Equals(md5, fingerprint, StringComparison.OrdinalIgnoreCase);
            }
            using (var sha256 = SHA256.Create())
            {
                var hash = Convert.ToBase64String(sha256.ComputeHash(_hostKey.HostKey)).TrimEnd('=');
                return hash == fingerprint.TrimEnd('=');
            }
        }
    }
}
