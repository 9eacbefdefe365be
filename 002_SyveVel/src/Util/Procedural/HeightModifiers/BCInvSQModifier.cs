/*
 * Maps a height onto a squared curve. Negative heights are scaled by offset squared and the others
 * by (255+offset) squared; with offset 0 and height 255 the result is 255.
 */
namespace SyveVel.Util.Procedural.HeightModifiers{
	public class BCInvSQModifier : BCHeightModifier{

		public float getHeight(int originalHeight, int offset, float scale){
			float offsetSquared = offset*offset;
			float offsetFromMaxSquared = (255+offset)*(255+offset);

			float factor;

			if(originalHeight < 0){
				factor = -offset*(originalHeight*originalHeight/offsetSquared);
			}else{
				factor = (255+offset)*(originalHeight*originalHeight/offsetFromMaxSquared);
			}

			return factor;
		}
	}
}
