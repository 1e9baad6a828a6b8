// Stands in for the engine assembly DDCore: found-file and existing-file objects of a session or a folder scan.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DDCore
{
    public abstract class AbstractFSObject
    {
        public string Name { get; set; }
        public virtual string Label => Name;
        public string displayName => Name;
        /// <summary>Path from the session root, "\" separated with a leading "\".</summary>
        public virtual string fileName => parent == null ? (rootPath ?? "") : parent.fileName + "\\" + Name;
        internal string rootPath;
        public virtual ulong size { get; set; }
        public abstract bool IsFolder { get; }
        public AbstractFolder parent { get; internal set; }
        public int Level => parent == null ? -1 : parent.Level + 1;
        public DateTime? date { get; set; }
        public string StringDate => date.HasValue ? date.Value.ToString("g") : "";
        public string StringType => IsFolder ? "Folder" : (Path.GetExtension(Name ?? "").TrimStart('.').ToUpperInvariant());
        public virtual bool? Mark { get; set; }
        public FSObjectMark mark { set { Mark = value == FSObjectMark.marked; } }
        public string error { get; set; }
        public string Error { get => error; set => error = value; }
        public string recoveredFileName { get; set; }
        public bool AllowPreview => !IsFolder && size > 0;
        public bool AllowHexView => !IsFolder && size > 0;
        public bool IsReadOnly { get; set; }
        public bool IsSystem { get; set; }
        public bool Removed { get; set; }
        public object ViewObject { get; set; }
        public virtual int Count() => 1;
        public virtual FSObjectRecoveryChance RecoveryChance() => FSObjectRecoveryChance.None;
        public string StringChance()
        {
            switch (RecoveryChance())
            {
                case FSObjectRecoveryChance.ExistsHigh: case FSObjectRecoveryChance.RecoveredHigh: case FSObjectRecoveryChance.DestroyedHigh: return "High";
                case FSObjectRecoveryChance.ExistsAverage: case FSObjectRecoveryChance.RecoveredAverage: case FSObjectRecoveryChance.DestroyedAverage: return "Average";
                case FSObjectRecoveryChance.ExistsLow: case FSObjectRecoveryChance.RecoveredLow: case FSObjectRecoveryChance.DestroyedLow: return "Low";
                default: return "";
            }
        }
    }

    public class AbstractFile : AbstractFSObject
    {
        bool marked;
        /// <summary>Where the bytes are: an existing file's path, or a raw source and a byte offset in it.</summary>
        internal string sourcePath;
        internal long rawOffset = -1;
        internal bool carved;
        internal string group, dir, partitionName;
        internal SessionManager owner;

        public override bool IsFolder => false;
        public FileGroupType fileGroupType => SessionManager.groupForExt(Path.GetExtension(Name ?? "").TrimStart('.').ToLowerInvariant());
        public override bool? Mark
        {
            get => marked;
            set
            {
                bool v = value == true;
                if (v == marked) return;
                marked = v;
                owner?.markChanged(this, v);
            }
        }

        public override FSObjectRecoveryChance RecoveryChance()
        {
            if (!carved) return FSObjectRecoveryChance.ExistsHigh;
            // Pictures are carved only when their structure is whole; longer files may be fragmented.
            if (size == 0) return FSObjectRecoveryChance.DestroyedLow;
            return fileGroupType == FileGroupType.fgPicture ? FSObjectRecoveryChance.RecoveredHigh : FSObjectRecoveryChance.RecoveredAverage;
        }

        internal Stream OpenData()
        {
            if (rawOffset < 0) return new FileStream(sourcePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            return RawStream.open(sourcePath, rawOffset, (long)size);
        }
    }

    public class AbstractFolder : AbstractFSObject
    {
        string label;
        FolderObjectSort _sort;
        public List<AbstractFSObject> children { get; } = new List<AbstractFSObject>();
        public override bool IsFolder => true;
        public override string Label => label ?? Name;
        internal void setLabel(string l) => label = l;
        public int childrenCount => children.Count;
        public AbstractFSObject childAtIndex(long index) => index >= 0 && index < children.Count ? children[(int)index] : null;
        public override int Count() => children.Count;
        /// <summary>Files below this folder; the session sets it when it builds a tree, a folder scan keeps it itself.</summary>
        public int allCount { get; set; }
        public override ulong size { get; set; }

        internal void computeTotals()
        {
            ulong s = 0; int n = 0;
            foreach (var c in children)
            {
                if (c is AbstractFolder f) { if (f.parent == this) f.computeTotals(); n += f.allCount; } else n++;
                s += c.size;
            }
            size = s; allCount = n;
        }

        internal void add(AbstractFSObject o, bool reparent = true)
        {
            if (reparent) o.parent = this;
            children.Add(o);
        }

        public override bool? Mark
        {
            get
            {
                bool any = false, all = true;
                foreach (var f in files())
                {
                    if (f.Mark == true) any = true; else all = false;
                    if (any && !all) return null;
                }
                return any;
            }
            set { SessionManager.markMany(files().ToList(), value == true); }
        }

        internal IEnumerable<AbstractFile> files()
        {
            foreach (var c in children)
            {
                if (c is AbstractFile f) yield return f;
                else if (c is AbstractFolder d) foreach (var x in d.files()) yield return x;
            }
        }

        public FolderObjectSort sort
        {
            get => _sort;
            set
            {
                _sort = value;
                int k = (int)value;
                bool desc = k > 8;
                if (desc) k -= 8;
                Func<AbstractFSObject, object> key;
                switch (k)
                {
                    case 2: key = o => o.size; break;
                    case 3: key = o => o.StringType; break;
                    case 4: key = o => o.date ?? DateTime.MinValue; break;
                    case 5: case 8: key = o => (int)o.RecoveryChance(); break;
                    case 6: key = o => o.fileName; break;
                    case 7: key = o => o.error ?? ""; break;
                    default: key = o => o.Name; break;
                }
                var sorted = (desc ? children.OrderByDescending(key) : children.OrderBy(key)).ToList();
                children.Clear();
                children.AddRange(sorted);
                foreach (var c in children) if (c is AbstractFolder d && d.parent == this) d.sort = value;
            }
        }

        /// <summary>The tree with chains of single-child folders collapsed into one level.</summary>
        public AbstractFolder adaptiveRoot
        {
            get
            {
                var f = this;
                while (f.children.Count == 1 && f.children[0] is AbstractFolder only) f = only;
                return f;
            }
        }
    }

    /// <summary>A file of a folder scan; fileName is its real path.</summary>
    public class ExistingFile : AbstractFile
    {
        public ExistingFile(string path, ExistingFolder parent) : this(new FileInfo(path), parent) { }

        public ExistingFile(FileInfo fi, ExistingFolder parent)
        {
            sourcePath = fi.FullName;
            rootPath = fi.FullName;
            Name = fi.Name;
            if (fi.Exists)
            {
                size = (ulong)fi.Length;
                date = fi.LastWriteTime;
                IsReadOnly = fi.IsReadOnly;
                IsSystem = (fi.Attributes & FileAttributes.System) != 0;
            }
            parent?.add(this);
        }
        public override string fileName => parent == null ? rootPath : Path.Combine(parent.fileName, Name);
        public new ExistingFolder parent => base.parent as ExistingFolder;
    }

    /// <summary>A folder of a folder scan; fileName is its real path, size and allCount are kept by the scan.</summary>
    public class ExistingFolder : AbstractFolder
    {
        public ExistingFolder(string path, ExistingFolder parent) : this(new DirectoryInfo(path), parent) { rootPath = path; }

        public ExistingFolder(DirectoryInfo di, ExistingFolder parent)
        {
            rootPath = di.FullName;
            Name = string.IsNullOrEmpty(di.Name) ? di.FullName : di.Name;
            if (di.Exists)
            {
                date = di.LastWriteTime;
                IsReadOnly = (di.Attributes & FileAttributes.ReadOnly) != 0;
                IsSystem = (di.Attributes & FileAttributes.System) != 0;
            }
            parent?.add(this);
        }
        public override string fileName => parent == null ? rootPath : Path.Combine(parent.fileName, Name);
        public new ExistingFolder parent => base.parent as ExistingFolder;
        public FileGroupType? FolderType { get; set; }
        public ulong RawCount { get; set; }
        public ulong RawSize { get; set; }

        /// <summary>Unlinks a file and takes its size and count off this folder and the ones above.</summary>
        public void removeObject(ExistingFile file)
        {
            if (!children.Remove(file)) return;
            for (var p = this; p != null; p = p.parent)
            {
                if (p.RawCount > 0) p.RawCount--;
                p.RawSize -= Math.Min(p.RawSize, file.size);
                p.size -= Math.Min(p.size, file.size);
                if (p.allCount > 0) p.allCount--;
            }
        }
    }

    /// <summary>Read-only view of a found file's bytes.</summary>
    public class DDIOStream : Stream
    {
        readonly Stream inner;
        public DDIOStream(AbstractFile file) { inner = file.OpenData(); }
        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => false;
        public override long Length => inner.Length;
        public override long Position { get => inner.Position; set => inner.Position = value; }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        protected override void Dispose(bool disposing) { if (disposing) inner.Dispose(); base.Dispose(disposing); }
    }
}
