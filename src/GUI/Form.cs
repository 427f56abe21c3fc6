/*
 * A window element that owns three fixed-size pixel buttons (minimize, maximize and close) placed
 * side by side along its top edge. Drawing lays down the Style.Form frame, then the title text in
 * black at the window's top-left corner, then the three buttons. Clicking the maximize button
 * moves the form to the origin and sets its size to Vector2.One. Save writes a type tag of 2 ahead
 * of the base data. Load skips that tag, lets base.Load rebuild the children, then rebinds the
 * three button fields by position and reattaches the maximize handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI
{
    /// <summary>
    /// ????. ????? ?????????? ??? ??????????? ??????? ? ????????? ???????????? ????????.
    /// </summary>
    public class Form : GUIElement
    {
        /// <summary>
        /// ????????? ?????.
        /// </summary>
        public String Text;
        /// <summary>
        /// ?????? ??? ???????? ? ?????? ???????? ?????.
        /// </summary>
        public Button Minimaze;
        /// <summary>
        /// ???? ??????? ? ?????? ???????? ?????.
        /// </summary>
        public GUI_ID MinimazeID;
        /// <summary>
        /// ?????? ??? ?????????? ?????.
        /// </summary>
        public Button Maximaze;
        /// <summary>
        /// ?????? ??? ???????? ?????.
        /// </summary>
        public Button Close;
        /// <summary>
        /// ???????? ????. ????? ???????? ?????? ?? ????????? ??????.
        /// </summary>
        public Form()
            : base()
        {
            Physical = true;

            Close = new Button();
            Close.Text = "X";
            // The three buttons share the same anchoring and differ only in their x offsets of 5,
            // 45 and 85 pixels. Each button is 40 wide, so consecutive offsets differ by exactly
            // one button width.
            Close.Rectangle.Position = new Vector2(5, 2);
            Close.Rectangle.X.Type = GUIValueTypes.BeforeEnd;
            Close.Rectangle.X.Units = GUIValueUnits.Pixel;
            Close.Rectangle.Y.Type = GUIValueTypes.AfterStart;
            Close.Rectangle.Y.Units = GUIValueUnits.Pixel;
            Close.Rectangle.Width.Units = GUIValueUnits.Pixel;
            Close.Rectangle.Height.Units = GUIValueUnits.Pixel;
            Close.Rectangle.Size = new Vector2(40, 20);
            // The caption buttons can't be dragged or resized on their own.
            Close.Mover.Moveble = false;
            Close.Resizer.Resizeble = false;

            Maximaze = new Button();
            Maximaze.Text = "M";
            // Only Maximaze gets a handler in this class; Close and Minimaze have none attached
            // here.
            Maximaze.ClickLeftEvent += MaximazeClick;
            Maximaze.Rectangle.Position = new Vector2(45, 2);
            Maximaze.Rectangle.X.Type = GUIValueTypes.BeforeEnd;
            Maximaze.Rectangle.X.Units = GUIValueUnits.Pixel;
            Maximaze.Rectangle.Y.Type = GUIValueTypes.AfterStart;
            Maximaze.Rectangle.Y.Units = GUIValueUnits.Pixel;
            Maximaze.Rectangle.Width.Units = GUIValueUnits.Pixel;
            Maximaze.Rectangle.Height.Units = GUIValueUnits.Pixel;
            Maximaze.Rectangle.Size = new Vector2(40, 20);
            Maximaze.Mover.Moveble = false;            
            Maximaze.Resizer.Resizeble = false;
            
            Minimaze = new Button();
            Minimaze.Text = "_";
            Minimaze.Rectangle.Position = new Vector2(85, 2);
            Minimaze.Rectangle.X.Type = GUIValueTypes.BeforeEnd;
            Minimaze.Rectangle.X.Units = GUIValueUnits.Pixel;
            Minimaze.Rectangle.Y.Type = GUIValueTypes.AfterStart;
            Minimaze.Rectangle.Y.Units = GUIValueUnits.Pixel;
            Minimaze.Rectangle.Width.Units = GUIValueUnits.Pixel;
            Minimaze.Rectangle.Height.Units = GUIValueUnits.Pixel;
            Minimaze.Rectangle.Size = new Vector2(40, 20);
            Minimaze.Mover.Moveble = false;
            Minimaze.Resizer.Resizeble = false;

            // The add order matters: Load reads the buttons back as Elements[0], [1] and [2], so
            // Minimaze, Maximaze and Close must stay in this order.
            Elements.Add(Minimaze);
            Elements.Add(Maximaze);
            Elements.Add(Close);
        }
        /// <summary>
        /// ?????????? ?????.
        /// </summary>
        /// <param name="_SpriteBatch">?? ??????????? ????? ?????????? ?????.</param>
        protected override void DrawV(SpriteBatch _SpriteBatch)
        {
            // The frame uses the whole Style.Form texture as its source, with no tint argument.
            FrameRander.DrawFrame(Rec, new Rectangle(0, 0, GUI.Style.Form.Width, GUI.Style.Form.Height), GUI.Style.Form, _SpriteBatch);
            if (Text != null)
                _SpriteBatch.DrawString(GUI.Style.Font, Text, new Vector2(Rec.X, Rec.Y), Color.Black);
            // The button fields are public and can be set to null, so each one is checked before
            // it is drawn.
            if (Minimaze != null)
                Minimaze.Draw(_SpriteBatch);
            if (Maximaze != null)
                Maximaze.Draw(_SpriteBatch);
            if (Close != null)
                Close.Draw(_SpriteBatch);
        }
        /// <summary>
        /// ?????? ?? ?????? ?????????? ?????. ????? ?? ???????? ? ???? ????? ??? ?? ???????????? ?? ???????? ?????.
        /// </summary>
        /// <param name="_Element">?????? ???????? ????, ??? ??????? ????????? ?????.</param>
        private void MaximazeClick(GUIElement _Element)
        {
            // Both values are applied to the form's own Rectangle, whose units are not set in this
            // class.
            Rectangle.Position = Vector2.Zero;
            Rectangle.Size = Vector2.One;
        }
        public override List<byte[]> Save()
        {
            // The saved layout is one block holding the int 2 as a type tag, followed by the base
            // blocks; Load must consume them in the same order.
            List<byte[]> Data = new List<byte[]>();
            Data.Add(BitConverter.GetBytes(2));
            Data.AddRange(base.Save());
            return Data;
        }
        public override int Load(List<byte[]> _Data, int _Start)
        {
            // The child list is replaced before base.Load so that the children come only from the
            // saved data, not from the buttons the constructor made.
            Elements = new List<GUIElement>();
            int i = _Start;
            // Skips the single type-tag block.
            i++;
            i = base.Load(_Data, i);
            // The casts assume that the first three loaded children are Buttons in save order; any
            // other order throws on the cast or on the index.
            Minimaze = (Button)Elements[0];
            Maximaze = (Button)Elements[1];
            Close = (Button)Elements[2];
            // The handler is attached again because Load creates new button objects.
            Maximaze.ClickLeftEvent += MaximazeClick;
            // Returns the index just past the last block consumed, so a caller can go on reading.
            return i; 
        }
    }
}
