using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DDCore;

namespace DD.classes
{
    /// <summary>
    /// The list of recent scan sessions, kept as XML in a file of the workspace folder: find,
    /// add or update, remove, and record the session that was just saved.
    /// </summary>
    public static class SessionHelper
    {
        static string ListPath => Path.Combine(DDSettings.workspacePath, "RecentSessions.xml");
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<SessionInfo>));

        public static List<SessionInfo> LoadLastSessions()
        {
            try
            {
                if (File.Exists(ListPath))
                    using (var reader = File.OpenRead(ListPath))
                        return (List<SessionInfo>)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                Logger.Info("Load recent sessions error: {0}", e.Message);
            }
            return new List<SessionInfo>();
        }

        static void Store(List<SessionInfo> list)
        {
            try
            {
                using (var writer = File.Create(ListPath))
                    serializer.Serialize(writer, list);
            }
            catch (Exception e)
            {
                Logger.Info("Save recent sessions error: {0}", e.Message);
            }
        }

        public static SessionInfo FindSession(string path)
        {
            if (path == null)
                return null;
            return LoadLastSessions().FirstOrDefault(s => string.Equals(s.SessionFile, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces the entry with the same uid, else the one with the same file, else adds it.
        /// </summary>
        public static void SaveSession(SessionInfo session)
        {
            List<SessionInfo> list = LoadLastSessions();
            list.RemoveAll(s => (session.uid != null && s.uid == session.uid) || string.Equals(s.SessionFile, session.SessionFile, StringComparison.OrdinalIgnoreCase));
            list.Add(session);
            Store(list);
        }

        public static void RemoveSession(SessionInfo session)
        {
            List<SessionInfo> list = LoadLastSessions();
            list.RemoveAll(s => s.uid == session.uid || string.Equals(s.SessionFile, session.SessionFile, StringComparison.OrdinalIgnoreCase));
            Store(list);
        }

        /// <summary>
        /// Records the session just saved for the disk being scanned, with its current counters.
        /// </summary>
        public static void SaveCurrentSession()
        {
            DiskInfo disk = DisksEnumerator.shared.selected;
            string path = SessionManager.shared.currentSaveFilename ?? disk?.autosavedScanFileName;
            if (path == null)
                return;

            SessionInfo session = FindSession(path) ?? new SessionInfo(disk);
            session.UpdateInfo(disk);
            session.SessionFile = path;
            session.DateTime = DateTime.Now;
            if (disk != null)
            {
                session.AutoSaveFile = disk.autosavedScanFileName;
                DiskInfo image = disk.diskType == DiskType.DiskImage ? disk : disk.firstParent;
                if (image != null && image.diskType == DiskType.DiskImage)
                    session.DeviceImagePath = image.DevicePath;
            }
            SaveSession(session);
        }
    }
}
