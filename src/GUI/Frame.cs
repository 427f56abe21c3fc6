/*
 * A plain rectangle frame drawn from the whole Style.Frame texture and tinted by Color. Save
 * writes a type tag of 3, then the Color struct's bytes, then the base data, and Load reads them
 * back in that same order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace GUI
{
    /// <summary>
    /// ????.
    /// </summary>
    public class Frame : GUIElement
    {
        /// <summary>
        /// ?????? ???????? ??????.
        /// </summary>
        public Color Color = Color.White;

        /// <summary>
        /// ?????????? ???????? ??????.
        /// </summary>
        /// <param name="_SpriteBatch">?? ??????????? ???? ?????????? ???????? ??????.</param>
        protected override void DrawV(SpriteBatch _SpriteBatch)
        {
            // Only the frame is drawn; base.DrawV is not called here.
            FrameRander.DrawFrame(Rec, new Rectangle(0, 0, GUI.Style.Frame.Width, GUI.Style.Frame.Height), Color, GUI.Style.Frame, _SpriteBatch);
        }
        public override List<byte[]> Save()
        {
            List<byte[]> Data = new List<byte[]>();
            Data.Add(BitConverter.GetBytes(3));
            Data.Add(Data_Helper.DataHalper.StructToArray(Color));
            Data.AddRange(base.Save());
            return Data;
        }
        public override int Load(List<byte[]> _Data, int _Start)
        {
            int i = _Start;
            i++;

            // The colour block comes right after the tag block, and i moves forward one list entry
            // per block consumed.
            Color = (Color)Data_Helper.DataHalper.ArrayToStruct(_Data[i], typeof(Color));
            i++;

            i = base.Load(_Data, i);
            return i;
        }
    }
}
