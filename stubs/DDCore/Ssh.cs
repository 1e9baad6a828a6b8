// Stands in for the engine assembly DDCore: the SSH (NAS) source. SSH.NET logs in with the user's name and password, the
// remote's block devices (lsblk) become the source's children, and a child's bytes are read over SFTP from /dev/NAME.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace DDCore
{
    public partial class DiskInfo
    {
        internal string sshUser, sshPass;   // the password the source was added with, for this run only
        internal SftpClient sftp;
        internal string sshPrefix => "ssh://" + sshUser + "@" + sshHost + ":" + sshPort;

        /// <summary>Reconnects an SSH source with the saved password (else the one it was added with) and lists its disks again;
        /// the callback gets null or the error.</summary>
        public void connectSSH(Action<string> callback)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string err = null;
                if (sshHost != null)
                {
                    err = SshLink.login(this, SSHConnection.savedPass(new Uri("ssh://" + sshHost + ":" + sshPort), sshUser) ?? sshPass, out var rows);
                    if (err == null) DisksEnumerator.shared.sshChildren(this, rows);
                }
                else if (removed()) err = label + " is not available";
                if (sshHost != null) unreachable = err != null;
                callback?.Invoke(err);
            });
        }

        public void ping()
        {
            if (sshHost == null) return;
            ThreadPool.QueueUserWorkItem(_ => unreachable = SshLink.alive(this) != null);
        }
    }

    public partial class DisksEnumerator
    {
        /// <summary>Logs in over SSH; on success adds the SSH source (or the one already listed) with the remote's disks under it.</summary>
        public void connectSHH(string host, ushort port, string user, string pwd, bool save, Action<string, DiskInfo> callback)
        {
            var c = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string uid = "ssh:" + user + "@" + host + ":" + port;
                var d = disks().FirstOrDefault(x => x.diskUID == uid) ?? new DiskInfo
                {
                    label = user + "@" + host, diskUID = uid, DevicePath = "ssh://" + host + ":" + port, diskType = DiskType.SSH, bus = "SSH",
                    sshHost = host, sshPort = port, sshUser = user,
                };
                string err = SshLink.login(d, pwd, out var rows);
                if (err == null)
                {
                    d.sshPass = pwd; d.unreachable = false;
                    if (save) SSHConnection.savePass(new Uri("ssh://" + host + ":" + port), user, pwd);
                    d.extraInfo["ExtraSSHReadableInfo"] = new[]
                    {
                        new Dictionary<string, string> { { "title", "Host" }, { "value", host + ":" + port } },
                        new Dictionary<string, string> { { "title", "Server" }, { "value", d.sftp.ConnectionInfo.ServerVersion } },
                    };
                    if (!disks().Contains(d)) add(d);
                    sshChildren(d, rows);
                }
                Action a = () => callback?.Invoke(err, err == null ? d : null);
                if (c != null) c.Post(__ => a(), null); else a();
            });
        }

        /// <summary>Brings the source's children in line with lsblk's rows: a disk as sshfs_Drive, a partition under the disk
        /// listed before it as sshfs_Partition; other devices (LVM, RAID, crypt) as partitions of the source.</summary>
        internal void sshChildren(DiskInfo root, List<Dictionary<string, string>> rows)
        {
            var seen = new List<DiskInfo>();
            DiskInfo drive = null;
            foreach (var r in rows)
            {
                string name = r.GetValueOrDefault("NAME", ""), type = r.GetValueOrDefault("TYPE", "");
                bool isDrive = type == "disk" || type == "loop" || type == "rom";
                var parent = type == "part" && drive != null ? drive : root;
                string uid = root.diskUID + "/dev/" + name;
                if (name == "" || seen.Any(x => x.diskUID == uid)) continue;
                var c = root.allChildren.FirstOrDefault(x => x.diskUID == uid);
                bool isNew = c == null;
                c ??= new DiskInfo { diskUID = uid, DevicePath = "/dev/" + name, rawPath = root.sshPrefix + "/dev/" + name, parentDisk = parent, isReadOnly = true, bus = "SSH" };
                string lbl = r.GetValueOrDefault("LABEL", "");
                c.label = lbl == "" ? name : lbl + " (" + name + ")";
                c.size = ulong.TryParse(r.GetValueOrDefault("SIZE", ""), out ulong s) ? s : 0;
                c.diskType = isDrive ? DiskType.sshfs_Drive : DiskType.sshfs_Partition;
                c.fsType = isDrive && r.GetValueOrDefault("FSTYPE", "") == "" ? FSType.Physical : fsTypeOf(r.GetValueOrDefault("FSTYPE", ""));
                c.extraInfo["ExtraInfoIsRemovableKey"] = r.GetValueOrDefault("RM", "") == "1";
                c.gone = false;
                seen.Add(c);
                if (isDrive) drive = c;
                if (isNew) add(c);
                else post(() => changedCallback?.Invoke(c));
            }
            foreach (var c in root.allChildren.Where(x => (x.diskType == DiskType.sshfs_Drive || x.diskType == DiskType.sshfs_Partition) && !seen.Contains(x)))
                if (!c.gone) remove(c);
            changed(root);
        }
    }

    internal static class SshLink
    {
        static readonly Regex field = new Regex("(\\w+)=\"((?:[^\"\\\\]|\\\\.)*)\"");

        /// <summary>Logs in (SFTP for the bytes, a command for lsblk); on success the source keeps the SFTP session. Returns
        /// null or the error text.</summary>
        internal static string login(DiskInfo root, string pwd, out List<Dictionary<string, string>> rows)
        {
            rows = new List<Dictionary<string, string>>();
            SftpClient sftp = null;
            try
            {
                var info = new PasswordConnectionInfo(root.sshHost, root.sshPort, root.sshUser, pwd ?? "") { Timeout = TimeSpan.FromSeconds(10) };
                sftp = new SftpClient(info);
                sftp.Connect();
                using (var ssh = new SshClient(info))
                {
                    ssh.Connect();
                    var cmd = ssh.RunCommand("lsblk -b -P -o NAME,SIZE,TYPE,FSTYPE,LABEL,RM");
                    if (cmd.ExitStatus != 0) { sftp.Dispose(); return "lsblk: " + (cmd.Error ?? "").Trim(); }
                    foreach (var line in cmd.Result.Split('\n'))
                    {
                        var r = field.Matches(line).ToDictionary(m => m.Groups[1].Value,
                            m => Regex.Replace(m.Groups[2].Value, "\\\\x([0-9a-fA-F]{2})", h => ((char)Convert.ToInt32(h.Groups[1].Value, 16)).ToString()));
                        if (r.Count > 0) rows.Add(r);
                    }
                }
            }
            catch (Exception e) { sftp?.Dispose(); return e.Message; }
            var old = root.sftp;
            root.sftp = sftp;
            old?.Dispose();
            return null;
        }

        /// <summary>Null when the source's SFTP session answers, else why not.</summary>
        internal static string alive(DiskInfo root)
        {
            var s = root.sftp;
            if (s == null || !s.IsConnected) return root.label + " is not connected";
            try { s.Exists("/"); return null; }
            catch (Exception e) when (e is SshException || e is SocketException || e is ObjectDisposedException) { return e.Message; }
        }

        /// <summary>Opens a remote device of a listed SSH source (path ssh://user@host:port/dev/NAME) as the window
        /// [start, start+length); null when the path is not an SSH one. SSH errors come back as IOException.</summary>
        internal static Stream open(string path, long start, long length)
        {
            if (path == null || !path.StartsWith("ssh://")) return null;
            var root = DisksEnumerator.shared.disks().FirstOrDefault(d => d.isSSH && path.StartsWith(d.sshPrefix + "/"));
            var s = root?.sftp;
            if (s == null || !s.IsConnected)
            {
                if (root != null) root.unreachable = true;
                throw new IOException("The SSH source of " + path + " is not connected");
            }
            try { return new SftpWindow(root, s.Open(path.Substring(root.sshPrefix.Length), FileMode.Open, FileAccess.Read), start, length); }
            catch (Exception e) when (e is SshException || e is SocketException) { throw new IOException(e.Message, e); }
        }
    }

    /// <summary>A remote device read over SFTP as a seekable window [start, start+length); SSH errors come back as IOException.</summary>
    internal class SftpWindow : RawStream
    {
        readonly DiskInfo root;
        public SftpWindow(DiskInfo root, Stream fs, long start, long length) : base(fs, start, length) { this.root = root; }
        public override int Read(byte[] buffer, int offset, int count)
        {
            try { return base.Read(buffer, offset, count); }
            catch (Exception e) when (e is SshException || e is SocketException || e is ObjectDisposedException)
            {
                root.unreachable = !root.sftp.IsConnected;
                throw new IOException(e.Message, e);
            }
        }
    }
}
