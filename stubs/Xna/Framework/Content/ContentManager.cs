// Stand-in for XNA Framework 3.1: the content manager, loading plain-text content (format: see ContentReader.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Load&lt;T&gt;(asset) reads "&lt;asset&gt;.txt" under the program's output folder (AppContext.BaseDirectory,
    /// then RootDirectory) as one ContentReader.ReadObject&lt;T&gt;(), and caches it per asset.
    /// </summary>
    public class ContentManager : IDisposable
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "") { }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }
        public string RootDirectory { get; set; }

        /// <summary>
        /// A null asset name fails here on the Replace call with NullReferenceException, unlike
        /// XNA, which throws ArgumentNullException. Load also keeps working after Dispose, where
        /// XNA throws ObjectDisposedException.
        /// </summary>
        public virtual T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            lock (loaded)
            {
                object asset;
                if (!loaded.TryGetValue(key, out asset))
                {
                    string file = Path.Combine(AppContext.BaseDirectory, (RootDirectory ?? "").Replace('\\', '/'), key + ".txt");
                    if (!File.Exists(file))
                        throw new ContentLoadException("Error loading \"" + assetName + "\". File not found: " + file);
                    asset = new ContentReader(this, assetName, File.ReadAllText(file)).ReadAsset<T>();
                    loaded.Add(key, asset);
                }
                if (asset != null && !(asset is T))
                    throw new ContentLoadException("Error loading \"" + assetName + "\". It holds " + asset.GetType().Name + ", not " + typeof(T).Name + ".");
                return asset == null ? default(T) : (T)asset;
            }
        }

        /// <summary>Disposes everything this manager loaded and forgets it.</summary>
        public virtual void Unload()
        {
            lock (loaded)
            {
                foreach (object asset in loaded.Values)
                {
                    IDisposable disposable = asset as IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
                loaded.Clear();
            }
        }

        public void Dispose() { Unload(); }
    }

    public abstract class ContentTypeReader
    {
        protected ContentTypeReader(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; private set; }
        protected internal abstract object Read(ContentReader input, object existingInstance);
    }

    public abstract class ContentTypeReader<T> : ContentTypeReader
    {
        protected ContentTypeReader() : base(typeof(T)) { }

        protected internal override object Read(ContentReader input, object existingInstance)
        {
            return Read(input, existingInstance == null ? default(T) : (T)existingInstance);
        }

        protected internal abstract T Read(ContentReader input, T existingInstance);
    }
}
