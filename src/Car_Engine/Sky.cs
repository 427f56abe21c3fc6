/*
 * Draws the sky behind the scene: it clears to a fixed blue, draws a gradient shifted with the
 * camera's pitch, and then draws a sun glow and disc where the track's sun lies on screen. Nothing
 * is drawn when there is no track.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Car_Engine
{
    public class Sky
    {
        Texture2D Sun;
        Texture2D Sun_Oriol;
        Texture2D Gradient;

        SpriteBatch SpriteBatch;
        GraphicsDevice GraphicsDevice;
        public Sky(SpriteBatch _SpriteBatch, ContentManager _Content)
        {
            Sun = _Content.Load<Texture2D>("Sun");
            Sun_Oriol = _Content.Load<Texture2D>("Sun_Oriol");
            Gradient = _Content.Load<Texture2D>("Gradient");

            SpriteBatch = _SpriteBatch;
            GraphicsDevice = SpriteBatch.GraphicsDevice;
        }
        public void Draw(Matrix _View, Matrix _Proj, Track _Track)
        {
            if (_Track == null)
                return;

            SpriteBatch.GraphicsDevice.Clear(new Color(81, 131, 201));

            // The negated sun direction is scaled by 1,000,000 so the point lies far away. It is
            // projected with view times projection and then divided by W to get normalized device
            // coordinates.
            Vector4 ScreenPos = Vector4.Transform(new Vector4(-_Track.Options.SunPosition * 1000000, 1), _View * _Proj);
            ScreenPos.X /= ScreenPos.W;
            ScreenPos.Y /= ScreenPos.W;
            // Maps normalized coordinates from -1 to 1 onto viewport pixels with Y flipped. (0,0)
            // lands at the viewport centre and X = 1 at its right edge.
            Vector2 pos = (new Vector2(ScreenPos.X, -ScreenPos.Y) + new Vector2(1)) * 0.5f * new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);

            SpriteBatch.Begin();

            // The top edge is Forward.Z times the back-buffer height, capped at 0, then shifted by
            // the viewport and back-buffer height difference. Example: 480 for both heights with
            // Forward.Z -0.25 puts the top at -120.
            SpriteBatch.Draw(Gradient, new Rectangle(0,
                Math.Min((int)(_View.Forward.Z * GraphicsDevice.PresentationParameters.BackBufferHeight), 0) + GraphicsDevice.Viewport.Height - GraphicsDevice.PresentationParameters.BackBufferHeight,
                GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight), new Rectangle(0, 0, Gradient.Width, Gradient.Height), Color.White);

            // Sun sprites are drawn only when projected Z is negative. The glow's strength grows
            // with -Z up to 1.
            if (ScreenPos.Z < 0)
            {
                // The glow uses the sun colour blended 20% toward red at 0.7 strength, stretched
                // 40 by 20 around its centre. The disc is then drawn over it at scale 2.
                SpriteBatch.Draw(Sun_Oriol, pos, new Rectangle(0, 0, Sun_Oriol.Width, Sun_Oriol.Height), Color.Lerp(_Track.Options.SunColor, Color.Red, 0.2f) * 0.7f * Math.Min(-ScreenPos.Z, 1.0f), 0, new Vector2(Sun_Oriol.Width, Sun_Oriol.Height) / 2, new Vector2(40, 20), SpriteEffects.None, 0);
                SpriteBatch.Draw(Sun, pos, new Rectangle(0, 0, Sun.Width, Sun.Height), _Track.Options.SunColor, 0, new Vector2(Sun.Width, Sun.Height) / 2, 2, SpriteEffects.None, 0);
            }
            SpriteBatch.End();
        }

    }

}
