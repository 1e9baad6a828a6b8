// Stands in for the shell preview handler host. No previewer is ever attached, so callers fall back to their own preview.
using System;
using System.Windows;
using DDCore;

namespace PreviewHandlerWPF
{
    public static class PreviewersManager
    {
        public static bool AttachPreview(IntPtr hwnd, AbstractFile file, Rect rect)
        {
            return false;
        }

        public static void InvalidateAttachedPreview(IntPtr hwnd, Rect rect) { }

        public static void ClosePreview() { }
    }
}
