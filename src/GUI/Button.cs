/*
 * A clickable GUI element that owns a centred Lable child holding its text. It draws one of three
 * horizontal slices of the style's button texture, chosen by hover and press state. Every mouse
 * state change marks it for redraw through UpdatedThis. Save and Load write its text ahead of the
 * base element data. GenHTMLBody renders the same look as a nine-cell grid of positioned images.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;

namespace GUI
{
	public class Button : GUIElement
	{
		/// <summary>
		/// Text has no storage of its own; reads and writes go straight to the Lable child, so the
		/// Lable must exist before Text is used, which the constructor ensures.
		/// </summary>
		public string Text { get { return Lable.Text; } set { Lable.Text = value; } }

		public Color Color = Color.White;

		public Lable Lable;

		/// <summary>
		/// Physical makes the base Update pass the mouse to this element; without it the button
		/// would never hover, press or fire its events. Every hover, press and select change is
		/// routed to UpdatedThis so the button is flagged for redraw.
		/// </summary>
		public Button()
		{
			Physical = true;
			Lable = new Lable();
			Lable.Rectangle.X.Type = GUIValueTypes.Center;
			Lable.Rectangle.Y.Type = GUIValueTypes.Center;

			SelectEvent += UpdatedThis;
			UnSelectEvent += UpdatedThis;
			PressedLeftEvent += UpdatedThis;
			ReleasedLeftEvent += UpdatedThis;
			MouseOnEvent += UpdatedThis;
			MouseOffEvent += UpdatedThis;

			// The Lable goes straight into Elements rather than through Add, so its Level and ids
			// are only set once SetElement re-links this button's children.
			Elements.Add(Lable);
		}

		protected override void DrawV(SpriteBatch _SpriteBatch)
		{
			// The style texture holds three states side by side, each a third of its width.
			// Pressed wins over hover: with a 300-pixel-wide texture, w is 100 and the source x is
			// 0 when idle, 100 on hover and 200 while the left button is held.
			int w = GUI.Style.Button.Width / 3;
			int h = GUI.Style.Button.Height;
			int x = 0;
			if (MouseHover)
				x = w;
			if (PressedLeft)
				x = w * 2;
			FrameRander.DrawFrame(Rec, new Rectangle(x, 0, w, h), Color, GUI.Style.Button, _SpriteBatch);
		}
        /// <summary>
        /// Layout is a type tag of 1, then the text (an empty array standing for null), then
        /// everything the base Save writes, including its own type tag of 0. Load must read the
        /// entries in exactly this order.
        /// </summary>
        public override List<byte[]> Save()
        {
            List<byte[]> Data = new List<byte[]>();
            Data.Add(BitConverter.GetBytes(1));

            if (Text == null)
                Data.Add(new byte[0]);
            else
                Data.Add(Data_Helper.DataHalper.StringToBytes(Text));
            Data.AddRange(base.Save());
            return Data;
        }
        public override int Load(List<byte[]> _Data, int _Start)
        {
            int Start = _Start;
            // Skips the Button type tag; the base type tag that follows is skipped by base.Load.
            Start ++; //Type;

            if (_Data[Start].Length == 0)
                Text = null;
            else
                Text = Data_Helper.DataHalper.BytesToString(_Data[Start]);
            Start ++;
            Start = base.Load(_Data, Start);
            return Start;
        }
        //-------------------------------------------------HTML-------------------------------------//
        protected override List<string> GenHTMLBody()
        {
            // Splits Rec into a three-by-three grid: corners are w by h, edge cells stretch along
            // one axis and the centre along both. w is a ninth of the style texture's width and h
            // a third of its height. With a 90 by 30 texture and a 200 by 60 Rec, corners are 10
            // by 10 and the centre is 180 by 40. Each cell picks its image by state, pressed
            // taking priority over hover, and cells are emitted row by row.
            List<string> Data = new List<string>();

            int w = GUI.Style.Button.Width / 9;
            int h = GUI.Style.Button.Height / 3;
            string Img="";
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b1.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs1.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp1.png";
            Data.AddRange(AddHTMLImg(Rec.X             , Rec.Y         , w             , h             , Img));
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b2.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs2.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp2.png";
            Data.AddRange(AddHTMLImg(Rec.X + w         , Rec.Y         , Rec.Width - 2*w, h             , Img));
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b3.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs3.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp3.png";
            Data.AddRange(AddHTMLImg(Rec.X + Rec.Width - w, Rec.Y          , w             , h             , Img));

            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b4.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs4.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp4.png";
            Data.AddRange(AddHTMLImg(Rec.X             , Rec.Y + h     , w             , Rec.Height - 2*h, Img));
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b5.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs5.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp5.png";
            Data.AddRange(AddHTMLImg(Rec.X + w         , Rec.Y + h     , Rec.Width - 2*w, Rec.Height - 2*h, Img));
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b6.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs6.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp6.png";
            Data.AddRange(AddHTMLImg(Rec.X + Rec.Width - w, Rec.Y + h     , w             , Rec.Height - 2*h, Img));

            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b7.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs7.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp7.png";
            Data.AddRange(AddHTMLImg(Rec.X             , Rec.Y + Rec.Height - h, w             , h             , Img));
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b8.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs8.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp8.png";
            Data.AddRange(AddHTMLImg(Rec.X + w         , Rec.Y + Rec.Height - h, Rec.Width - 2*w, h             , Img));
            if (!MouseHover && !PressedLeft)Img = "http://127.0.0.1:81/html_img/button/b9.png";
            if (MouseHover && !PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bs9.png";
            if (PressedLeft) Img = "http://127.0.0.1:81/html_img/button/bp9.png";
            Data.AddRange(AddHTMLImg(Rec.X + Rec.Width - w, Rec.Y + Rec.Height - h, w             , h             , Img));

            return Data;
        }
        /// <summary>
        /// Builds one img tag as separate string fragments that the caller appends to the element's
        /// HTML. The position: fixed style places it by screen coordinates in pixels.
        /// </summary>
        private List<string> AddHTMLImg(int _X, int _Y, int _W, int _H, string _Img)
        {
            List<string> Data = new List<string>();
            Data.Add("<img ");
            Data.Add("src=\"" + _Img + "\"" );
            Data.Add("style=\"" );
            Data.Add("position: fixed;");
            Data.Add("top: " + _Y + "px;");
            Data.Add("left: " + _X + "px;");
            Data.Add("width: " + _W + "px;");
            Data.Add("height: " + _H + "px");
            Data.Add("\" ");
            Data.Add(" >");
            Data.Add("</img>");

            return Data;
        }
	}
}
