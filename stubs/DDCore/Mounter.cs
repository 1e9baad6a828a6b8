// Stands in for the engine assembly DDCore: "mounting" scan results. The virtual-drive driver is a host that can't be
// had, so the found files are written into a folder under the workspace and that folder is the mount path.
using System;
using System.IO;
using System.Threading;

namespace DDCore
{
    public class Mounter
    {
        public static Mounter shared = new Mounter();

        /// <summary>True: the folder stand-in needs no driver.</summary>
        public static bool isDokanInstalled => true;
        public string sessionMountPath { get; private set; }
        public Action sessionMountCompleteCallback { get; set; }
        public Action sessionUnmountedCallback { get; set; }

        static string mountRoot => Path.Combine(DDSettings.workspacePath, "Mounted");

        public void mountSession() => mount(SessionManager.shared.structuredFiles());

        /// <summary>Previews read the source directly; this checks that the loaded session's source can be read.</summary>
        public void mountPreview()
        {
            var d = DisksEnumerator.shared.selected;
            if (d == null) return;
            try
            {
                if (d.rawPath != null) { using (d.openRaw()) { } }
                else if (d.VolumeDosPath != null && !Directory.Exists(d.VolumeDosPath)) throw new IOException(d.VolumeDosPath + " is not available");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info("preview source " + d.label + ": " + e.Message); }
        }

        void mount(AbstractFolder root)
        {
            var ctx = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string dir = Path.Combine(mountRoot, DateTime.Now.ToString("yyyyMMdd-HHmmss"));
                Directory.CreateDirectory(dir);
                foreach (var f in root.files())
                {
                    string target = SessionManager.targetFor(dir, f.fileName);
                    try { SessionManager.copyOut(f, target, null); }
                    catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info("mount: " + f.fileName + ": " + e.Message); }
                }
                sessionMountPath = dir;
                var cb = sessionMountCompleteCallback;
                if (ctx != null) ctx.Post(__ => cb?.Invoke(), null); else cb?.Invoke();
            });
        }

        public void unmountSession()
        {
            string dir = sessionMountPath;
            sessionMountPath = null;
            try { if (dir != null) Directory.Delete(dir, true); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Logger.Info("unmount: " + e.Message); }
            sessionUnmountedCallback?.Invoke();
        }
    }
}
