using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DDCore;

namespace DD.classes
{
    /// <summary>
    /// The list of recent scan sessions, kept as XML in the settings key "RecentSessions": find,
    /// add or update, remove, and record the session that was just saved.
    /// </summary>
    public static class SessionHelper
    {
        const string RegName = "RecentSessions";
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(List<SessionInfo>));

        public static List<SessionInfo> LoadLastSessions()
        {
            try
            {
                string xml = RegistryHelper.GetStringValue(RegName, null);
                if (!string.IsNullOrEmpty(xml))
                    return (List<SessionInfo>)serializer.Deserialize(new StringReader(xml));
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
                var writer = new StringWriter();
                serializer.Serialize(writer, list);
                RegistryHelper.SaveStringValue(writer.ToString(), RegName);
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
