/*
 * A toggle control built from two children: a fixed 18x18 pixel box and a text label placed after
 * the box and centered on it vertically. Whenever either child raises UpdatedEvent, the checkbox
 * recomputes its own pixel size so it wraps both children. A left click on the checkbox flips
 * Checked, and CheckedChangeEvent fires only when the value really changes. The box picks one of
 * six looks from the parent's hover, pressed and checked state, both when drawing from a texture
 * strip and when emitting an HTML img tag. Selection, press and hover changes on the checkbox are
 * all routed to UpdatedThis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GUI
{
    /// <summary>
    /// ???????? - ?????, ?????? ????? ???? ???????? ??? ?? ????????.
    /// </summary>
    public class CheckBox : GUIElement
    {
        /// <summary>
        /// ???????.
        /// </summary>
        private CheckBoxButton Button;
        /// <summary>
        /// ???????? ????????.
        /// </summary>
        private Lable Lable;
        /// <summary>
        /// ????????? ?????????? CheckBox.
        /// </summary>
        private bool Checked_;
        #region ??????
        /// <summary>
        /// ???????? ??? ?????? ?????????? CheckBox.
        /// </summary>
        public bool Checked
        {
            // Reads the backing field directly, so reading never raises the change event.
            get
            { return Checked_; }
            // Setting goes through CheckedChenge, so assigning the value it already holds does
            // nothing and raises no event.
            set 
            { CheckedChenge(value); }
        }
        /// <summary>
        /// ????????? ?????????? CheckBox.
        /// </summary>
        public string Text
        {
            // The text lives only in the child label; the checkbox keeps no copy of it.
            get
            { return Lable.Text; }
            set
            { Lable.Text = value; }
        }
        #endregion
        #region ???????
        /// <summary>
        /// ????????? ??????? ??? ????????? ?????????? CheckBox.
        /// </summary>
        /// <param name="_CB">???????? CheckBox, ???????? ??? ?? ?????????.</param>
        /// <param name="_Checked">?????? ?????????? CheckBox</param>
        public delegate void CheckBoxEventCheckedChange(CheckBox _CB, bool _Checked);        
        /// <summary>
        /// ?????????, ????????? ??? ??????????? ??????????? CheckBox.
        /// </summary>
        public CheckBoxEventCheckedChange CheckedChangeEvent;
        #endregion
        /// <summary>
        /// ?????????? CheckBox.
        /// </summary>
        public CheckBox()
            : base()
        {
            // The checkbox itself is physical while its box child is not (see the CheckBoxButton
            // constructor), and the click handler below is attached to the checkbox rather than to
            // the box.
            Physical = true;
            // The size is always derived from the children in SizeUpdate, so user resizing is off
            // and both dimensions are in pixels to match the children's pixel sizes.
            Resizer.Resizeble = false;
            Rectangle.Width.Units = GUIValueUnits.Pixel;
            Rectangle.Height.Units = GUIValueUnits.Pixel;

            // The box keeps a back reference so its drawing can read MouseHover, PressedLeft and
            // Checked from this checkbox.
            Button = new CheckBoxButton(this);
            Button.Rectangle.Y.Type = GUIValueTypes.AfterCenter;
            ClickLeftEvent += Click;

            Lable = new Lable();
            Lable.Text = "afasfdsdf";
            // AfterEnd together with StickHorizontal = Button places the label right after the box
            // horizontally instead of after the checkbox's own start.
            Lable.Rectangle.X.Type = GUIValueTypes.AfterEnd;
            Lable.Rectangle.Y.Type = GUIValueTypes.AfterCenter;
            Lable.Rectangle.StickHorizontal = Button;

            // Either child updating re-runs SizeUpdate, so a text change that alters the label's
            // rectangle also resizes the checkbox.
            Button.UpdatedEvent += SizeUpdate;
            Lable.UpdatedEvent += SizeUpdate;

            Elements.Add(Button);
            Elements.Add(Lable);

            // Every selection, press and hover transition goes to the same UpdatedThis handler, so
            // the box is refreshed whenever any state that DrawV reads changes.
            SelectEvent += UpdatedThis;
            UnSelectEvent += UpdatedThis;
            PressedLeftEvent += UpdatedThis;
            ReleasedLeftEvent += UpdatedThis;
            MouseOnEvent += UpdatedThis;
            MouseOffEvent += UpdatedThis;

            // Runs once before any child update so the checkbox has a size from the start; the
            // null argument is ignored by SizeUpdate.
            SizeUpdate(null);
        }
        /// <summary>
        /// ????? CheckBox.
        /// </summary>
        /// <param name="_Element">CheckBox, ?? ???????? ?????????? ???.</param>
        private void Click(GUIElement _Element)
        {
            // Assigns through the property so that CheckedChenge runs and the event fires with the
            // new value.
            Checked = !Checked;
        }
        /// <summary>
        /// ????????? ?????????? CheckBox.
        /// </summary>
        /// <param name="_Cheked">?????? ?????????? CheckBox</param>
        private void CheckedChenge(bool _Cheked)
        {
            // The early return on an equal value keeps repeated assignments from firing duplicate
            // events.
            if (Checked_ == _Cheked)
                return;
            Checked_=_Cheked;
            // The event is raised only after the field is updated, so handlers that read Checked
            // see the new state.
            if(CheckedChangeEvent != null)
                CheckedChangeEvent(this,Checked_);
        }
        /// <summary>
        /// ?????????? ??????? CheckBox.
        /// </summary>
        /// <param name="_Element">CheckBox, ?? ??????? ??????????? ???.</param>
        private void SizeUpdate(GUIElement _Element)
        {
            // The width is the sum of the two widths because the label sits beside the box, and
            // the height is the larger of the two; for example, an 18x18 box and a 60x14 label
            // give 78x18.
            Rectangle.Size = new Vector2(Button.Rec.Width + Lable.Rec.Width, Math.Max(Button.Rec.Height, Lable.Rec.Height));
        }
        /// <summary>
        /// ????????? ?????? ? ??? CheckBox.
        /// </summary>
        /// <returns>?????? ???????? CheckBox.</returns>
        public override string ToString()
        {
            return base.ToString() + " Checked: " + Checked + " Text: " + Text;
        }
        /// <summary>
        /// ?????????? CheckBox.
        /// </summary>
        /// <param name="_SpriteBatch">SpriteBatch, ? ??????? ??????????? CheckBox.</param>
        protected override void DrawV(SpriteBatch _SpriteBatch)
        {
            // The background frame uses the whole Style.Frame texture tinted white and is drawn
            // before base.DrawV, so it lies beneath whatever the base draws.
            FrameRander.DrawFrame(Rec, new Rectangle(0, 0, GUI.Style.Frame.Width, GUI.Style.Frame.Height), Color.White, GUI.Style.Frame, _SpriteBatch);
            base.DrawV(_SpriteBatch);
        }

        /// <summary>
        /// ???????????? ? ??? CheckBox.
        /// </summary>
        private class CheckBoxButton : GUIElement
        {
            /// <summary>
            /// ???????????.
            /// </summary>
            public CheckBox Parent;
            /// <summary>
            /// ???????? ???????.
            /// </summary>
            /// <param name="_Parent">???????????.</param>
            public CheckBoxButton(CheckBox _Parent)
                : base()
            {
                Parent = _Parent;
                Physical = false;
                Resizer.Resizeble = false;
                Rectangle.Size = new Vector2(18,18);
                Rectangle.Width.Units = GUIValueUnits.Pixel;
                Rectangle.Height.Units = GUIValueUnits.Pixel;
            }
            /// <summary>
            /// ?????????? ???????.
            /// </summary>
            /// <param name="_SpriteBatch">?? ??????? ????? ?????????? ???????.</param>
            protected override void DrawV(SpriteBatch _SpriteBatch)
            {
                // The CheckBox style texture is treated as a strip of six equal-width frames, and
                // Width is the width of one frame.
                int Width = (GUI.Style.CheckBox.Width / 6);
                int Height = GUI.Style.CheckBox.Height;
                int Num = 0;

                // The frame index adds 1 for hover, 1 for pressed and 3 for checked, so frames 0
                // to 2 are unchecked and 3 to 5 are checked. For example, checked and hovered but
                // not pressed gives 4, a source x of 4*Width, and all three states together give
                // 5, the last frame.
                if (Parent.MouseHover == true)
                    Num++;
                if (Parent.PressedLeft == true)
                    Num++;
                if (Parent.Checked == true)
                    Num += 3;

                // Only the chosen frame is drawn into the box's rectangle.
                FrameRander.DrawFrame(Rec, new Rectangle(Num * Width, 0, Width, Height), GUI.Style.CheckBox, _SpriteBatch);
            }
            /// <summary>
            /// ?????????? HTML ??? ?????? ????????? ?????? ?? JS.
            /// </summary>
            /// <returns>??????? ?????? ????????? ??? ?????? ?????????? ???????.</returns>
            protected override List<string> GenHTMLBody()
            {
                // Mirrors DrawV with six separate images. Within each checked branch exactly one
                // src is added: idle, hover without press, or pressed, and pressed wins whatever
                // the hover state is.
                List<string> OutData = new List<string>();

                OutData.Add("<img ");

                if (Parent.Checked == false)
                {
                    if (Parent.MouseHover == false && Parent.PressedLeft == false)
                        OutData.Add("src=\"http://127.0.0.1:81/html_img/checkbox/c1.png\" ");
                    if (Parent.MouseHover == true && Parent.PressedLeft == false)
                        OutData.Add("src=\"http://127.0.0.1:81/html_img/checkbox/c2.png\" ");
                    if (Parent.PressedLeft == true)
                        OutData.Add("src=\"http://127.0.0.1:81/html_img/checkbox/c3.png\" ");
                }
                else
                {
                    if (Parent.MouseHover == false && Parent.PressedLeft == false)
                        OutData.Add("src=\"http://127.0.0.1:81/html_img/checkbox/cc1.png\" ");
                    if (Parent.MouseHover == true && Parent.PressedLeft == false)
                        OutData.Add("src=\"http://127.0.0.1:81/html_img/checkbox/cc2.png\" ");
                    if (Parent.PressedLeft == true)
                        OutData.Add("src=\"http://127.0.0.1:81/html_img/checkbox/cc3.png\" ");
                }
              

                // The inline style pins the image with fixed positioning at the box's pixel
                // rectangle taken from Rec.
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
}
