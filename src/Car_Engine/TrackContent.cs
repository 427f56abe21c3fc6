using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Car_Engine
{
    /// <summary>
    /// What the tracks share across loads: the map effect (null when it did not load) and a
    /// ground texture for each material code.
    /// </summary>
    public class TrackContent
    {
        /// <summary>
        /// Colour of each material code: 0 water, 1 dust, 2 dirt, 3 light dust, 4 grass, 5 dark
        /// dirt.
        /// </summary>
        public static readonly Color[] MaterialColors =
        {
            new Color(40, 90, 160), new Color(200, 180, 130), new Color(130, 95, 60),
            new Color(180, 170, 150), new Color(80, 130, 60), new Color(100, 75, 50)
        };

        public Effect MapEffect;
        public List<Texture2D> Textures = new List<Texture2D>();

        /// <summary>
        /// The ground textures are blank placeholders: one texel of the material's colour.
        /// </summary>
        public TrackContent(GraphicsDevice _GraphicsDevice, ContentManager _Content, Effect _MapEffect)
        {
            MapEffect = _MapEffect;
            for (int i = 0; i < MaterialColors.Length; i++)
            {
                Texture2D Texture = new Texture2D(_GraphicsDevice, 1, 1);
                Texture.SetData(new[] { MaterialColors[i] });
                Textures.Add(Texture);
            }
        }
    }
}
