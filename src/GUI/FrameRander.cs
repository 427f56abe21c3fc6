using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI
{
	/// <summary>
	/// Draws a part of a texture as a frame. The part is cut into a 3x3 grid: the corners keep
	/// their size, the edges and the centre stretch to fill the destination, the same pieces
	/// Button's HTML export lays out. Drawn inside a SpriteBatch Begin/End the caller opened.
	/// </summary>
	public static class FrameRander
	{
		public static void DrawFrame(Rectangle _Dest, Rectangle _Src, Color _Color, Texture2D _Texture, SpriteBatch _SpriteBatch)
		{
			int w = _Src.Width / 3;
			int h = _Src.Height / 3;
			// A destination smaller than the source shrinks the corners in proportion: a 32-pixel
			// source with 10-pixel corners drawn 18 pixels wide gets 5-pixel corners.
			int dw = Math.Min(w, _Dest.Width * w / _Src.Width);
			int dh = Math.Min(h, _Dest.Height * h / _Src.Height);

			int[] SrcX = { _Src.X, _Src.X + w, _Src.Right - w };
			int[] SrcW = { w, _Src.Width - 2 * w, w };
			int[] SrcY = { _Src.Y, _Src.Y + h, _Src.Bottom - h };
			int[] SrcH = { h, _Src.Height - 2 * h, h };
			int[] DestX = { _Dest.X, _Dest.X + dw, _Dest.Right - dw };
			int[] DestW = { dw, _Dest.Width - 2 * dw, dw };
			int[] DestY = { _Dest.Y, _Dest.Y + dh, _Dest.Bottom - dh };
			int[] DestH = { dh, _Dest.Height - 2 * dh, dh };

			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					_SpriteBatch.Draw(_Texture, new Rectangle(DestX[i], DestY[j], DestW[i], DestH[j]), new Rectangle(SrcX[i], SrcY[j], SrcW[i], SrcH[j]), _Color);
		}
		/// <summary>
		/// White leaves the texture colours unchanged.
		/// </summary>
		public static void DrawFrame(Rectangle _Dest, Rectangle _Src, Texture2D _Texture, SpriteBatch _SpriteBatch)
		{
			DrawFrame(_Dest, _Src, Color.White, _Texture, _SpriteBatch);
		}
	}
}
