using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
namespace SyveVel.Environment.Texture {
  public class BCTexturePool {
    private Dictionary<String, int> containedTextures = new Dictionary<String, int>();
    private List<Texture2D> textures = new List<Texture2D>();
    private List<ContentManager> contentManagers = new List<ContentManager>();

    /// <summary>
    /// Loads a particular texture from the specified ContentManager.
    /// </summary>
    /// <param name="directory">Subdirectory path to load the texture.</param>
    /// <param name="filename">Asset name of the texture to load.</param>
    /// <param name="content">ContentManager to load with.</param>
    /// <returns>Returns the id of the texture on the pool.</returns>
    public int addTexture(String directory, String filename, ContentManager content) {
      // The pool is keyed by filename only, so the same name in another directory returns the
      // texture loaded first.
      if (this.containedTextures.ContainsKey(filename)) {
        int id;
        this.containedTextures.TryGetValue(filename, out id);
        return id;
      } else {
        this.containedTextures.Add(filename, this.textures.Count);
        ContentManager poolContent = new ContentManager(content.ServiceProvider, content.RootDirectory);
        this.contentManagers.Add(poolContent);
        this.textures.Add(poolContent.Load<Texture2D>(directory + "/" + filename));
        // IDs are list indices and stay stable until releaseTextures, which disposes every texture
        // and invalidates all IDs.
        return this.textures.Count - 1;
      } 
    }

    
    public void releaseTextures() {
      foreach (Texture2D t in this.textures) {
        t.Dispose();
      }
      foreach (ContentManager m in this.contentManagers) {
        m.Unload();
      }
      this.contentManagers = new List<ContentManager>();
      this.textures = new List<Texture2D>();
      this.containedTextures = new Dictionary<string, int>();
    }

    /// <summary>
    /// Obtiene la textura asociada al id especificado
    /// </summary>
    public Texture2D getTexture(int id) {
      return this.textures[id];
    }
  }
}
