using System;
using SyveVel.Util.Storage;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Starter
{
    //Class that represent what my game need to save
    public class GameSave
    {
        public String challenge;

        // method to save, needs to be syncronized
        public void save(StorageDevice storageDevice, XmlSerializer serializer, string titleName)
        {
            // Convert the object to XML data and put it in the stream
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, this);

            BCReplicatedFileManager.save(storageDevice,
                titleName, titleName, "xml", stream);
            stream.Close();
        }

        // method to load, needs to be syncronized
        public static GameSave load(StorageDevice storageDevice, XmlSerializer serializer, String titleName)
        {
            // Read the XML data from the stream and convert it to the object
            GameSave gameSave = null;

            MemoryStream stream = BCReplicatedFileManager.load(storageDevice,
                titleName, titleName, "xml");
            // Null means nothing has been saved yet. Callers then create the first save.
            if (stream != null)
            {
                gameSave = serializer.Deserialize(XmlReader.Create(stream)) as GameSave;
                stream.Close();
            }
            return gameSave;
        }
    }

    
    // Save helper methods
    public class GameStorageHelper
    {
        public static GameStorageHelper instance = new GameStorageHelper();

        StorageDevice storageDevice;
        String titleName;
        int firstChallenge;

        Game1 game;

        // the serializer
        XmlSerializer serializer = new XmlSerializer(typeof(GameSave));

        // private constructor
        private GameStorageHelper()
        {
        }

        // do we need to initialize?
        public bool needsInitialization()
        {
            return storageDevice == null;
        }

        // initialize
        public void init(StorageDevice storageDevice, Game1 game)
        {
            this.storageDevice = storageDevice;
            this.game = game;

            // get titleName and firstChallege
            titleName = game.callengesScript.getString("save-title");
            firstChallenge = game.callengesScript.getInt("first-callenge");

            // synchronize
            synchronize(true);
        }

        // thread safe method to syncronize saving
        public bool synchronize(bool replace)
        {
            // Serializes calls between threads. The same helper lock guards both loading and
            // saving.
            lock (this)
            {
                // if no device only apply the first challenge
                if (storageDevice == null)
                {
                    // Without a storage device the game never drops below the first configured
                    // challenge.
                    if (firstChallenge > game.getCurrentChallenge())
                    {
                        game.setCurrentChallenge(firstChallenge);
                    }
                    return true;
                }

                // load
                try
                {
                    GameSave save = GameSave.load(storageDevice, serializer, titleName);

                    // if nothing was saved
                    if (save == null)
                    {
                        save = new GameSave();
                        // The first save records the higher of the configured first challenge and
                        // the current progress.
                        save.challenge = Math.Max(firstChallenge, game.getCurrentChallenge()).ToString();
                        save.save(storageDevice, serializer, titleName);
                    }
                    // if something was saved
                    else
                    {
                        // if the saved player was more advanced load the score
                        if (Int32.Parse(save.challenge) >= game.getCurrentChallenge())
                        {
                            if (replace)
                            {
                                game.setCurrentChallenge(Int32.Parse(save.challenge));
                            }
                        }
                        // save the current scores because they are more advanced then the saved one
                        else
                        {
                            save.challenge = game.getCurrentChallenge().ToString();
                            save.save(storageDevice, serializer, titleName);
                        }
                    }
                    return true;
                }
                catch (Exception)
                {
                    // display error
                    Menu.MenuState menu = (Menu.MenuState)game.stateMachine.getState("MENU");
                    menu.storageDeviceError.displayStorageErrorMessage(menu.options.mainComponent, menu.options.selectStorageDeviceLabel);
                    return false;
                }
            } // thread safe block end
        }
    }

}
