/*
 * Texture source that fetches its texture from a BCTexturePool by id on each getTexture call,
 * names itself "pooled" followed by the id, and keeps a scale that starts at one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyveVel.Environment.Texture
{
public class BCPooledTextureStrategy : BCTextureStrategy
{
	private int id;
	private BCTexturePool pool;
	private string name;
	private Vector2 scale = Vector2.One;

	public BCPooledTextureStrategy(int id, BCTexturePool pool)
	{
		this.id = id;
		this.pool = pool;
		this.name = "pooled" + id;
	}

	public Texture2D getTexture()
	{
		return pool.getTexture(id);
	}

	public string getFileName()
	{
		return name;
	}

	public void setScale(Vector2 scale)
	{
		this.scale = scale;
	}

	public Vector2 getScale()
	{
		return scale;
	}
}

}
