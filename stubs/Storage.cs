// A small working replacement for XNA's Microsoft.Xna.Framework.Storage, which MonoGame lacks.
// A save device is a folder (the setting DUODECAD_STORAGE, else the user's data folder), a
// container is a sub-folder of it, and its files are real files. Selector and open-container
// requests complete at once, with a real wait handle.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>A request that completed when it was made.</summary>
    class CompletedResult : IAsyncResult
    {
        public CompletedResult(object state, object value) { AsyncState = state; Value = value; }
        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        public static IAsyncResult Complete(AsyncCallback callback, object state, object value)
        {
            IAsyncResult result = new CompletedResult(state, value);
            // The callback runs on the caller's thread before the Begin call returns. In XNA the
            // request finishes later and the callback comes after it.
            if (callback != null) callback(result);
            return result;
        }
    }

    public sealed class StorageDevice
    {
        readonly string root;

        StorageDevice(string root) { this.root = root; }

        static string RootFolder()
        {
            string root = Environment.GetEnvironmentVariable("DUODECAD_STORAGE");
            return string.IsNullOrEmpty(root)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Duodecad")
                : root;
        }

        public bool IsConnected { get { return Directory.Exists(root); } }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string root = RootFolder();
            Directory.CreateDirectory(root);
            return CompletedResult.Complete(callback, state, new StorageDevice(root));
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(callback, state, new StorageContainer(Path.Combine(root, displayName)));
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file) { return File.Exists(Path.Combine(folder, file)); }

        public Stream OpenFile(string file, FileMode mode) { return File.Open(Path.Combine(folder, file), mode); }

        public Stream CreateFile(string file) { return File.Create(Path.Combine(folder, file)); }

        public void DeleteFile(string file) { File.Delete(Path.Combine(folder, file)); }

        public void Dispose() { }
    }
}
