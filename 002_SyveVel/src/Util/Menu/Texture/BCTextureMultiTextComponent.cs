/*
 * Shows one of several text messages as a texture sized to fit the largest of them. setMessages
 * disposes the old textures and measures every message with the font to find a common size. It
 * then asks BCTextureTextUtil to build one texture per key, with this component as the listener.
 * onTextureReady stores each result and refreshes the current texture when its key matches.
 * getTexture returns the current texture whatever the selection status.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Resources;

namespace SyveVel.Util.Menu.Texture {
	public class BCTextureMultiTextComponent : BCTextureComponent, BCTextureReadyListener {

		private GraphicsDevice device;
		private Dictionary<string, Texture2D> messages = new Dictionary<string, Texture2D>();
		
		private SpriteFont font;
		private ResourceManager resourceManager;
		private string currentMessageKey;
		private Texture2D currentTexture;
		private int alignment;
		private Vector2 size;

		public BCTextureMultiTextComponent(GraphicsDevice device, SpriteFont font, ResourceManager resourceManager, float selectionRate, float unselectionRate, Color selectedColor, Color unselectedColor, int alignment) : base(selectionRate, unselectionRate, selectedColor, unselectedColor) {
			this.device = device;
			this.font = font;
			this.resourceManager = resourceManager;
			this.alignment = alignment;
		}

		public void setMessages(string[] messageKeys) {
			// Old textures are disposed before the table is cleared, so a texture taken earlier
			// from this component must not be used afterwards.
			foreach (var texture in messages.Values) {
				texture.Dispose();
			}
			messages.Clear();
			if (currentMessageKey != null) {
				currentTexture = BCGeneralUtil.getValues (messages, currentMessageKey);
			}
			// In two passes, the first finds the widest and the tallest message, and the second
			// builds every texture at that shared size: messages measuring 120×20 and 90×24 both
			// get 120×24.
			size = Vector2.Zero;

			Vector2 messageSize;
			String message;

			foreach (var messageKey in messageKeys) {
				// Without a resource manager the key itself is the displayed text.
				message = resourceManager != null ? resourceManager.GetString(messageKey) : messageKey;
				messageSize = font.MeasureString(message);
				if (size.X < messageSize.X) {
					size.X = messageSize.X;
				}
				if (size.Y < messageSize.Y) {
					size.Y = messageSize.Y;
				}
			}

			foreach (var messageKey in messageKeys) {
				message = resourceManager != null ? resourceManager.GetString (messageKey) : messageKey;
				// Textures arrive through onTextureReady with the key as extra info; a key
				// repeated in messageKeys replaces the earlier texture there.
				BCTextureTextUtil.createTextureMessage(size, alignment, message, device, font, this, messageKey);
			}
		}

		public void setCurrentMessage(String messageKey) {
			this.currentMessageKey = messageKey;
			// The key is kept, so a texture that arrives later for it through onTextureReady still
			// becomes current.
			this.currentTexture = BCGeneralUtil.getValues (messages, messageKey);
		}

		public string getCurrentMessageKey() {
			return this.currentMessageKey;
		}

		public override Vector2 getRelativePreferredSize(Viewport defaultViewport) {
			// The float size is truncated to whole pixels before it is passed to the inherited
			// overload.
			return getRelativePreferredSize((int) this.size.X, (int) this.size.Y, defaultViewport);
		}

		public override Texture2D getTexture(float selectionStatus) {
			return currentTexture;
		}

		public void onTextureReady(object extraInfo, Texture2D texture) {
			string key = (string) extraInfo;
			Texture2D previous;
			// A replaced texture is disposed unless the same object arrives again for that key.
			if (this.messages.TryGetValue(key, out previous) && previous != texture) {
				previous.Dispose();
			}
			this.messages[key] = texture;
			if (key == this.currentMessageKey) {
				this.currentTexture = texture;
			}
		}
	}
}
