/*
 * An on-screen keyboard built entirely from child elements: a translucent background image, four
 * rows of buttons in relative coordinates, and a label that shows the typed text in quotes. Every
 * button shares ButtonClick, which acts on the button's caption. "<--" deletes the last character,
 * any one-character caption is appended up to MaxLenght, "Enter" raises EventTextEnter and removes
 * the keyboard from its parent, and "Shift" toggles the case of the letter captions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GUI
{
    /// <summary>
    /// ??????????? ??????????. ????? ???????? ?????????? ?????.
    /// </summary>
    public class Kayboard : GUIElement
    {
        public delegate void TextEnterEvent(String _Text);
        public event TextEnterEvent EventTextEnter;
        private String Text = "";
        /// <summary>
        /// The typed text is capped at 15 characters; further single-character keys are ignored.
        /// </summary>
        private int MaxLenght = 15;
        private Lable TextLable;
        /// <summary>
        /// True while the letter keys show uppercase captions, which is how they are created.
        /// </summary>
        private Boolean CharUpper = true;
        public Kayboard(String _Text = "")
            : base()
        {
            Text = _Text;
            Init();
        }
        private void Init()
        {
            // An Image with no texture fills with the style's Pixel texture, so this gives a white
            // block at 90% opacity behind the keys; its rectangle is left at the defaults.
            Image BackGround = new Image();
            BackGround.Color = Color.White * 0.9f;
            Elements.Add(BackGround);

            Button B;
            List<String> Nums = new List<string>();
            Nums.Add("1");
            Nums.Add("2");
            Nums.Add("3");
            Nums.Add("4");
            Nums.Add("5");
            Nums.Add("6");
            Nums.Add("7");
            Nums.Add("8");
            Nums.Add("9");
            Nums.Add("0");
            Nums.Add("<--");

            List<String> QWERTY = new List<string>();
            QWERTY.Add("Q");
            QWERTY.Add("W");
            QWERTY.Add("E");
            QWERTY.Add("R");
            QWERTY.Add("T");
            QWERTY.Add("Y");
            QWERTY.Add("U");
            QWERTY.Add("I");
            QWERTY.Add("O");
            QWERTY.Add("P");
            
            List<String> ASDFGH = new List<string>();
            ASDFGH.Add("A");
            ASDFGH.Add("S");
            ASDFGH.Add("D");
            ASDFGH.Add("F");
            ASDFGH.Add("G");
            ASDFGH.Add("H");
            ASDFGH.Add("J");
            ASDFGH.Add("K");
            ASDFGH.Add("L");
            ASDFGH.Add("Enter");

            List<String> ZXCVBN = new List<string>();
            ZXCVBN.Add("Shift");
            ZXCVBN.Add("Z");
            ZXCVBN.Add("X");
            ZXCVBN.Add("C");
            ZXCVBN.Add("V");
            ZXCVBN.Add("B");
            ZXCVBN.Add("N");
            ZXCVBN.Add("M");

            List<String> L = Nums;

            // Key width, centering start and gap are all fractions of the keyboard's size.
            float Width = 0.07f;
            float Start = 0.03f;
            float Interval = 0.01f;

            for (int i = 0; i < L.Count; i++)
            {
                // Each row is centered: Start = (1 - Width*n - Interval*(n-1)) / 2. For the 11-key
                // number row this is (1 - 0.77 - 0.10) / 2 = 0.065, and for the 8-key bottom row
                // it is (1 - 0.56 - 0.07) / 2 = 0.185.
                Start = (1 - Width * L.Count - Interval * (L.Count - 1)) / 2;
                B = new Button();
                B.Rectangle.Size = new Vector2(Width, 0.1f);
                B.Rectangle.Position = new Vector2(Start + (Width + Interval) * i, 0.5f);
                B.Text = L[i];
                B.ClickLeftEvent += ButtonClick;
                Elements.Add(B);
            }

            L = QWERTY;

            for (int i = 0; i < L.Count; i++)
            {
                Start = (1 - Width * L.Count - Interval * (L.Count - 1)) / 2;
                B = new Button();
                B.Rectangle.Size = new Vector2(Width, 0.1f);
                // The rows sit at y 0.5, 0.62, 0.74 and 0.86 with a height of 0.1, which leaves a
                // gap of 0.02 between rows.
                B.Rectangle.Position = new Vector2(Start + (Width + Interval) * i, 0.62f);
                B.Text = L[i];
                B.ClickLeftEvent += ButtonClick;
                Elements.Add(B);
            }
            L = ASDFGH;

            for (int i = 0; i < L.Count; i++)
            {
                Start = (1 - Width * L.Count - Interval * (L.Count - 1)) / 2;
                B = new Button();
                B.Rectangle.Size = new Vector2(Width, 0.1f);
                B.Rectangle.Position = new Vector2(Start + (Width + Interval) * i, 0.74f);
                B.Text = L[i];
                B.ClickLeftEvent += ButtonClick;
                Elements.Add(B);
            }

            L = ZXCVBN;

            for (int i = 0; i < L.Count; i++)
            {
                Start = (1 - Width * L.Count - Interval * (L.Count - 1)) / 2;
                B = new Button();
                B.Rectangle.Size = new Vector2(Width, 0.1f);
                B.Rectangle.Position = new Vector2(Start + (Width + Interval) * i, 0.86f);
                B.Text = L[i];
                B.ClickLeftEvent += ButtonClick;
                Elements.Add(B);
            }

            TextLable = new Lable();
            // The label is centered on both axes and shifted up by 0.25.
            TextLable.Rectangle.X.Type = GUIValueTypes.Center;
            TextLable.Rectangle.Y.Type = GUIValueTypes.Center;
            TextLable.Rectangle.Position = new Vector2(0,-0.25f);
            TextLable.Text = "\"" + Text + "\"";
            TextLable.Color = Color.Black;
            Elements.Add(TextLable);
        }

        private void ButtonClick(GUIElement _E)
        {
            Button B = (Button)_E;
            // Backspace does nothing on empty text.
            if (B.Text == "<--" && Text.Length > 0)
                Text = Text.Remove(Text.Length - 1);
            // Only one-character captions (digits and letters) are typed, so multi-character keys
            // such as "Enter" and "Shift" never add text. Each letter is added as its current
            // caption, so after Shift it arrives in lowercase.
            if (B.Text.Length == 1 && Text.Length < MaxLenght)
                Text += B.Text;
            if (B.Text == "Enter")
            {
                if(EventTextEnter != null)
                    EventTextEnter(Text);
                // The keyboard removes itself from ParentElement after raising the event, so a
                // parent must be set; the label update below still runs afterward.
                ParentElement.Elements.Remove(this);
            }
            if (B.Text == "Shift")
            {
                Button B_;
                // The exact type comparison means only Button instances are relabeled, not
                // subclasses; digit captions pass through ToLower and ToUpper unchanged.
                foreach (GUIElement E in Elements)
                    if (E.GetType() == typeof(Button))
                    {
                        B_ = (Button)E;
                        if (B_.Text.Length == 1)
                        {

                            if (CharUpper)
                                B_.Text = B_.Text.ToLower();
                            else
                                B_.Text = B_.Text.ToUpper();
                        }
                    }
                // The flag flips after the relabeling, so it always describes the captions now
                // shown.
                CharUpper = !CharUpper;
            }
            // The label is refreshed after every click, whatever the key was.
            TextLable.Text = "\"" + Text + "\"";
        }



    }
}
