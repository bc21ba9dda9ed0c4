/*
 * Opens the scope view in one of two ways and prepares recorded files for it. OpenOnlineFrame
 * hosts an OscilloScopeHost bound to a live IOscilloScopeFunction inside a child HWND of a native
 * parent and returns that handle. OpenOfflineFrame shows a separate WPF window owned by the
 * parent, backed by MockFunction, and loads a recorded file through an adapter chosen by the
 * file's extension. ExtractScopeFile unpacks an archive's scope and parameter entries into
 * temporary files.
 */
using MotionStudio.OscilloScope.Common;
using MotionStudio.OscilloScope.DataBase;
using MotionStudio.Resource;
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Interop;

namespace MotionStudio.OscilloScope
{
    public static class OscilloScopeManager
    {
        /// <summary>
        /// 打开联机示波器
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        public static IntPtr OpenOnlineFrame(IntPtr parent, int x, int y, int width, int height, IOscilloScopeFunction func)
        {
            // The window gets the given position and size, but SizeToContent then lets the hosted
            // content set the final size.
            var source = new HwndSource(new HwndSourceParameters("Oscillo Scope")
            {
                PositionX = x,
                PositionY = y,
                Width = width,
                Height = height,
                ParentWindow = parent,
                WindowStyle = 0x10000000 | 0x40000000
            })
            {
                SizeToContent = SizeToContent.WidthAndHeight
            };

            var oscilloScopeHost = new OscilloScopeHost(func)
            {
                ParentWindow = parent
            };

            // AdornerDecorator supplies the adorner layer that WPF adorners need, which an
            // HwndSource root does not otherwise provide.
            var decorator = new AdornerDecorator
            {
                Child = oscilloScopeHost
            };

            source.RootVisual = decorator;
            source.AddHook(WndProc);

            return source.Handle;
        }

        static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Returning zero without setting handled passes every message on to default
            // processing.
            return IntPtr.Zero;
        }

        /// <summary>
        /// 打开离线示波器
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="path"></param>
        /// <param name="connect"></param>
        /// <param name="proc"></param>
        /// <returns></returns>
        public static IntPtr OpenOfflineFrame(IntPtr parent, string path, string connect, string languagePostfix, IntPtr proc)
        {
            Window window = null;
            try
            {
                window = new Window();
                var helper = new WindowInteropHelper(window);

                helper.Owner = parent;

                var oscilloScopeHost = new OscilloScopeHost(new MockFunction());

                window.Title = Path.GetFileName(path);
                window.Content = oscilloScopeHost;
                // Show runs before helper.Handle is read, since WindowInteropHelper.Handle stays
                // zero until the window's HWND exists.
                window.Show();

                oscilloScopeHost.ParentWindow = helper.Handle;
                oscilloScopeHost.InitializeLanguage();

                oscilloScopeHost.ConnectString = connect;
                oscilloScopeHost.MutilLangDbPostfix = languagePostfix;

                // The adapter is chosen by the extension without its dot, e.g. a path ending in
                // .xyz gives xyz.
                var adapter = DbAdapterFactory.Create(Path.GetExtension(path).TrimStart('.'));
                adapter.Path = path;
                adapter.ConnectString = connect;
                adapter.LanguagePostfix = languagePostfix;

                oscilloScopeHost.DbModel = adapter.Load();

                return helper.Handle;
            }
            catch (Exception)
            {
                // Any failure closes the partly built window, shows a warning owned by parent, and
                // falls through to return IntPtr.Zero for the caller to test.
                window?.Close();
                Win32MessageBox.Show(parent, StringResource.OpenFileFail, StringResource.Tips, MessageBoxButton.OK, MessageBoxImage.Warning, StringResource.LangId);
            }

            return IntPtr.Zero;
        }

        public static void ExtractScopeFile(string path, ref string scopePath, ref string paramPath)
        {
            using (var archive = new OpzArchive(path, false))
            {
                var scopeFile = System.IO.Path.GetTempFileName();
                // Only the unique name is kept: the empty file that GetTempFileName creates is
                // removed, and the entry is written under that name with its own extension.
                File.Delete(scopeFile);
                scopeFile = System.IO.Path.ChangeExtension(scopeFile, "lscsf");

                var paramFile = System.IO.Path.GetTempFileName();
                File.Delete(paramFile);
                paramFile = System.IO.Path.ChangeExtension(paramFile, "lsr");

                // The osc and par entries go to the two temporary names; nothing here deletes
                // those files afterwards.
                archive.Extract(scopeFile, "osc");
                archive.Extract(paramFile, "par");


                // The ref outputs are set only after both extractions succeed, so on failure they
                // keep their previous values.
                scopePath = scopeFile;
                paramPath = paramFile;
            }
        }


    }
}
