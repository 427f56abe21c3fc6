/*
 * A rectangle filled with Texture tinted by Color, or with the style's Pixel texture when no
 * texture is set, which makes an Image without a texture a solid colour block. The HTML output is
 * an img tag built from Src and placed at fixed pixel coordinates taken from Rec. Texture and Src
 * are independent: drawing uses only Texture, and the HTML uses only Src.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI
{
    /// <summary>
    /// ?????????.
    /// </summary>
    public class Image : GUIElement
    {
        /// <summary>
        /// ?????????.
        /// </summary>
        public Texture2D Texture;
        /// <summary>
        /// The tint is applied by the sprite batch; White leaves the texture's colours unchanged.
        /// </summary>
        public Color Color = Color.White;
        /// <summary>
        /// ???? ? ?????????? ? ???????. 
        /// </summary>
        public string Src = "http://127.0.0.1:81/html_img/img.png";
        /// <summary>
        /// ??????????.
        /// </summary>
        public Image()
            : base()
        {
            Physical = true;
        }

        /// <summary>
        /// ?????????? ????????????? ????.
        /// </summary>
        /// <param name="_SpriteBatch">?? ??????? ????????? ????.</param>
        protected override void DrawV(SpriteBatch _SpriteBatch)
        {
            Texture2D T = Texture;
            // The Pixel fallback keeps drawing working when no texture is assigned.
            if(T == null)
                T = GUI.Style.Pixel;
            // The full source texture is stretched to fill Rec.
            _SpriteBatch.Draw(T, Rec, new Rectangle(0, 0, T.Width, T.Height), Color);
        }
        /// <summary>
        /// ?????????? HTML ??? ?????? ????????? ?????? ?? JS.
        /// </summary>
        /// <returns>??????? ?????? ????????? ??? ?????? ????????????? ????.</returns>
        protected override List<string> GenHTMLBody()
        {
            List<string> OutData = new List<string>();

            OutData.Add("<img ");
            OutData.Add("src=\"" + Src + "\"");

            OutData.Add("style=\"");          
            OutData.Add("position: fixed;");
            OutData.Add("top: " + Rec.Y + "px;");
            OutData.Add("left: " + Rec.X + "px;");
            OutData.Add("width: " + Rec.Width + "px;");
            OutData.Add("height: " + Rec.Height + "px");
            OutData.Add("\" ");
            OutData.Add(" >");
            OutData.Add("</img>");

            return OutData;
        }
    }
}
