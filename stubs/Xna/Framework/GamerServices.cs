// Stand-in for XNA Framework 3.1: gamer services (an unpaid copy with no marketplace) and storage in the folder
// Storage/ of the current directory.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    using Microsoft.Xna.Framework.Storage;

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException() : base("There is no marketplace on this host.") { }
    }

    public static class Guide
    {
        static Guide() { SimulateTrialMode = true; }

        /// <summary>True (an unpaid copy) unless a test sets it to false.</summary>
        public static bool SimulateTrialMode { get; set; }
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        /// <summary>Stand-in only: a test sets it to make the guide visible, so the storage selector cannot show.</summary>
        public static bool SimulateGuideVisible { get; set; }
        public static bool IsVisible { get { return SimulateGuideVisible; } }
        /// <summary>Stand-in only: a test sets it to make the storage selector end with no device (the player cancelled).</summary>
        public static bool SimulateNoStorageDevice { get; set; }

        public static void ShowMarketplace(PlayerIndex player) { throw new GamerPrivilegeException(); }

        /// <summary>Completes at once (the callback runs before this returns) with the device for Storage/;
        /// throws while the guide is visible, as XNA does.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            if (IsVisible) throw new InvalidOperationException("The guide is already visible.");
            StorageResult result = new StorageResult(state, SimulateNoStorageDevice ? null : new StorageDevice("Storage/"));
            if (callback != null) callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((StorageResult)result).Device;
        }

        private class StorageResult : IAsyncResult
        {
            internal StorageResult(object state, StorageDevice device) { AsyncState = state; Device = device; }
            internal StorageDevice Device { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string root;
        internal StorageDevice(string root) { this.root = root; }


        /// <summary>The container's Path is "Storage/&lt;titleName&gt;/", created if missing.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            StorageContainer container = new StorageContainer(this, titleName, root + titleName + "/");
            Directory.CreateDirectory(container.Path);
            return container;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(StorageDevice device, string titleName, string path)
        {
            StorageDevice = device; TitleName = titleName; Path = path;
        }
        public StorageDevice StorageDevice { get; private set; }
        public string TitleName { get; private set; }
        public string Path { get; private set; }
        public bool IsDisposed { get; private set; }
        public void Dispose() { IsDisposed = true; }
    }
}
