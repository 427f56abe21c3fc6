// SKELETON (compile only): issue 3 replaces this file.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI
{
    public static class FrameRander
    {
        public static void DrawFrame(Rectangle _Dest, Rectangle _Src, Color _Color, Texture2D _Texture, SpriteBatch _SpriteBatch) { }
        public static void DrawFrame(Rectangle _Dest, Rectangle _Src, Texture2D _Texture, SpriteBatch _SpriteBatch) { }
    }
}
