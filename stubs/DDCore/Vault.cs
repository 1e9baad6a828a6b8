// Stands in for the engine assembly DDCore: a volume's recovery-vault settings, kept in a file under the workspace folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace DDCore
{
    public class VaultConfig
    {
        static readonly string[] defaultFolders = { "\\Users" };
        static readonly string[] defaultPatterns = { "*.tmp", "*.log", "\\Windows" };
        static readonly uint[] defaultFlags = { 1, 1, 4 };

        string path;
        DiskInfo disk;
        public bool isActive { get; set; }
        public List<string> folders { get; } = new List<string>();
        public List<string> patterns { get; } = new List<string>();
        public List<uint> patternFlags { get; } = new List<uint>();

        internal static VaultConfig load(DiskInfo d)
        {
            var v = new VaultConfig { disk = d, path = Path.Combine(DDSettings.workspacePath, "Vault", DiskInfo.fixFileName(d.diskUID ?? d.label ?? "disk") + ".plist") };
            try
            {
                if (File.Exists(v.path))
                {
                    var p = (NSDictionary)PropertyListParser.Parse(v.path);
                    v.isActive = ((NSNumber)p["active"]).ToBool();
                    v.folders.AddRange(((NSArray)p["folders"]).Select(o => o.ToString()));
                    v.patterns.AddRange(((NSArray)p["patterns"]).Select(o => o.ToString()));
                    v.patternFlags.AddRange(((NSArray)p["flags"]).Select(o => (uint)((NSNumber)o).ToLong()));
                    return v;
                }
            }
            catch (Exception e) { Logger.Info("vault config: " + e.Message); }
            v.restoreDefaultFolders();
            v.restoreDefaultExt();
            return v;
        }

        public bool write()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var p = new NSDictionary
                {
                    { "active", new NSNumber(isActive) },
                    { "folders", new NSArray(folders.Select(f => (NSObject)new NSString(f)).ToArray()) },
                    { "patterns", new NSArray(patterns.Select(f => (NSObject)new NSString(f)).ToArray()) },
                    { "flags", new NSArray(patternFlags.Select(f => (NSObject)new NSNumber((long)f)).ToArray()) },
                };
                PropertyListParser.SaveAsXml(p, new FileInfo(path));
                return true;
            }
            catch (Exception e) { Logger.Info("vault config: " + e.Message); return false; }
        }

        /// <summary>Turns the vault off and forgets its settings.</summary>
        public void resetRV()
        {
            isActive = false;
            try { File.Delete(path); } catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info(e.Message); }
            restoreDefaultFolders();
            restoreDefaultExt();
        }

        public void restoreDefaultFolders() { folders.Clear(); folders.AddRange(defaultFolders); }
        public void restoreDefaultExt() { patterns.Clear(); patterns.AddRange(defaultPatterns); patternFlags.Clear(); patternFlags.AddRange(defaultFlags); }

        /// <summary>(folders, patterns, files, bytes) the vault keeps: its folders that exist on the volume and the files in them.</summary>
        Tuple<int, int, int, long> lastStats;
        DateTime lastStatsAt;
        internal Tuple<int, int, int, long> stats()
        {
            if (lastStats != null && (DateTime.Now - lastStatsAt).TotalSeconds < 60) return lastStats;
            int files = 0; long bytes = 0;
            if (isActive && disk.VolumeDosPath != null)
            {
                foreach (var f in folders)
                {
                    var dir = Path.Combine(disk.VolumeDosPath, f.TrimStart('\\', '/'));
                    if (!Directory.Exists(dir)) continue;
                    try
                    {
                        foreach (var fi in new DirectoryInfo(dir).EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = FileAttributes.ReparsePoint }))
                        { files++; bytes += fi.Length; if (files > 100000) break; }
                    }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { }
                }
            }
            lastStatsAt = DateTime.Now;
            return lastStats = Tuple.Create(folders.Count, patterns.Count, files, bytes);
        }
    }
}
