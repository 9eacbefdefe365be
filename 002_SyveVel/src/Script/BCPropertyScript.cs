/*
 * Exposes string properties loaded from an asset, returned raw or parsed into booleans, numbers,
 * vectors and colors. Dictionaries are cached by asset name in a static map guarded by a lock.
 * Every script built for the same name therefore shares one dictionary and sees changes made
 * through setValue on any of them.
 */
using System.Collections.Generic;
using SyveVel.Util;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using SyveVel.Util.Content;
using Microsoft.Xna.Framework.Graphics;
using SyveVel.Util.FileSystem;

namespace SyveVel.Script
{
    public class BCPropertyScript
    {
        /// <summary>
        /// Entries are added per asset name and never removed.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> loadedWorkers = new Dictionary<string, Dictionary<string, string>>();

        private Dictionary<string, string> worker;
        public BCPropertyScript(string assetName)
        {
            lock (loadedWorkers)
            {
                // With a null name nothing is loaded and worker stays null.
                if (assetName != null)
                {
                    if (loadedWorkers.ContainsKey(assetName))
                    {
                        worker = loadedWorkers.getValues(assetName);
                    }
                    else
                    {
                        worker = BCFileSystem.instance.Load<Dictionary<string, string>>(assetName);
                        loadedWorkers.Add(assetName, worker);
                    }
                }
            }
        }

        public BCPropertyScript(ContentManager content, string assetName)
        {
            lock (loadedWorkers)
            {
                if (assetName != null)
                {
                    if (loadedWorkers.ContainsKey(assetName))
                    {
                        worker = loadedWorkers.getValues(assetName);
                    }
                    else
                    {
                        // The cache is keyed only by name, so whichever loader first reads an
                        // asset decides which dictionary later scripts get, from either
                        // constructor.
                        worker = content.Load<Dictionary<string, string>>(assetName);
                        loadedWorkers.Add(assetName, worker);
                    }
                }
            }
        }

        /// <summary>
        /// Starts an empty dictionary of its own that is not placed in the cache.
        /// </summary>
        public BCPropertyScript()
        {
            worker = new Dictionary<string, string>();
        }

        public virtual bool hasKey(string key)
        {
            return worker.ContainsKey(key);
        }

        /// <summary>
        /// Remove then Add replaces an existing value. Because the dictionary is shared, the change
        /// reaches other scripts for the same asset.
        /// </summary>
        public virtual void setValue(string name, string value)
        {
            if (worker.ContainsKey(name))
            {
                worker.Remove(name);
            }

            worker.Add(name, value);
        }

        public virtual bool getBoolean(string name)
        {
            // Each typed getter passes the raw stored string to the matching BCParseUtil parser.
            return BCParseUtil.getBoolean(worker.getValues(name));
        }

        public virtual int getInt(string name)
        {
            return BCParseUtil.getInt(worker.getValues(name));
        }

        public virtual float getFloat(string name)
        {
            return BCParseUtil.getFloat(worker.getValues(name));
        }

        public virtual Vector2 getVector2(string name)
        {
            return BCParseUtil.getVector2(worker.getValues(name));
        }

        public virtual Vector3 getVector3(string name)
        {
            return BCParseUtil.getVector3(worker.getValues(name));
        }

        public virtual Vector4 getVector4(string name)
        {
            return BCParseUtil.getVector4(worker.getValues(name));
        }

        public virtual string getString(string name)
        {
            return worker.getValues(name);
        }

        public virtual Color getColor(string name)
        {
            return BCParseUtil.getColor(worker.getValues(name));
        }

    }
}
