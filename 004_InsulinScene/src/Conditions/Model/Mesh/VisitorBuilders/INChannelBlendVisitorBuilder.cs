/*
 * Loads a blend map and three textures, each named in the script, through the engine's content
 * loader. Each texture is wrapped in a texture visitor bound to a shader parameter name. The
 * visitors are returned in the order blend map, texture 0, texture 1, texture 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using SyveVel;
using SyveVel.Environment.Texture;
using SyveVel.Environment.Mesh.Visitors;
using SyveVel.Script;
using Insulin;

namespace Insulin.Scene.Conditions.Model.Mesh.VisitorBuilders {
	public class INChannelBlendVisitorBuilder : INVisitorBuilder {
		private BCPropertyScript script;
		public INChannelBlendVisitorBuilder(BCPropertyScript script) {
			this.script = script;
		}
		public List<BCMeshPartVisitor> getVisitors() {
			// Each call loads and wraps the textures again and returns a new list.
			List<BCMeshPartVisitor> visitorList = new List<BCMeshPartVisitor>();

			// The blend map is fixed at Vector2.One; only the three textures take their scales
			// from the script.
			BCTextureStrategy blendTexture = new BCMemoryTextureStrategy(INEngine.instance.content.Load<Texture2D>(script.getString("texture-blend-map-file")));
			blendTexture.setScale(Vector2.One);
			visitorList.Add(new BCTextureVisitor("gBlendMap", blendTexture));

			BCTextureStrategy tex0 = new BCMemoryTextureStrategy(INEngine.instance.content.Load<Texture2D>(script.getString("texture-0-file")));
			tex0.setScale(script.getVector2("texture-0-scale"));
			visitorList.Add(new BCTextureVisitor("gTex0", tex0));

			BCTextureStrategy tex1 = new BCMemoryTextureStrategy(INEngine.instance.content.Load<Texture2D>(script.getString("texture-1-file")));
			tex1.setScale(script.getVector2("texture-1-scale"));
			visitorList.Add(new BCTextureVisitor("gTex1", tex1));

			BCTextureStrategy tex2 = new BCMemoryTextureStrategy(INEngine.instance.content.Load<Texture2D>(script.getString("texture-2-file")));
			tex2.setScale(script.getVector2("texture-2-scale"));
			visitorList.Add(new BCTextureVisitor("gTex2", tex2));

			return visitorList;
		}
	}
}
