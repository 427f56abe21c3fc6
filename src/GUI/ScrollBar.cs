using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GUI
{
    /// <summary>
    /// Slider. Value runs from 0 at the top (the left when Horizontal) to 1 at the bottom (the
    /// right); pressing or dragging on the bar puts the thumb under the pointer.
    /// </summary>
    public class ScrollBar : GUIElement
    {
        /// <summary>
        /// Thumb position from 0 to 1. Setting it raises no event.
        /// </summary>
        public float Value;
        /// <summary>
        /// Lies left to right when true, top to bottom by default.
        /// </summary>
        public bool Horizontal;
        /// <summary>
        /// Handler for a change of Value made by the user.
        /// </summary>
        /// <param name="_SB">The ScrollBar that changed.</param>
        /// <param name="_Value">Its new Value.</param>
        public delegate void ScrollBarEventValueChange(ScrollBar _SB, float _Value);
        /// <summary>
        /// Called when the user moves the thumb.
        /// </summary>
        public ScrollBarEventValueChange ValueChangeEvent;

        public ScrollBar()
            : base()
        {
            Physical = true;
            MouseMoveEvent += MouseMove;

            SelectEvent += UpdatedThis;
            UnSelectEvent += UpdatedThis;
            PressedLeftEvent += UpdatedThis;
            ReleasedLeftEvent += UpdatedThis;
            MouseOnEvent += UpdatedThis;
            MouseOffEvent += UpdatedThis;
        }
        /// <summary>
        /// The thumb is a square as wide as the bar is thick.
        /// </summary>
        private int ThumbSize()
        {
            return Horizontal ? Rec.Height : Rec.Width;
        }
        /// <summary>
        /// GUIElement reports each pointer state that stays over the bar; while the left button is
        /// held the thumb centre follows the pointer. Example: a 400-pixel bar with a 40-pixel
        /// thumb and the pointer 200 pixels from its start gives (200 - 20) / 360 = 0.5.
        /// </summary>
        private void MouseMove(MouseState _LastMouseState, MouseState _MouseState, GUIElement _Element)
        {
            if (!PressedLeft)
                return;
            int Thumb = ThumbSize();
            float New;
            if (Horizontal)
                New = (_MouseState.X - Rec.X - Thumb / 2f) / (Rec.Width - Thumb);
            else
                New = (_MouseState.Y - Rec.Y - Thumb / 2f) / (Rec.Height - Thumb);
            New = MathHelper.Clamp(New, 0, 1);
            if (New == Value)
                return;
            Value = New;
            Updated();
            if (ValueChangeEvent != null)
                ValueChangeEvent(this, Value);
        }
        /// <summary>
        /// The bar is drawn with the Frame sprite and the thumb with the Button sprite's normal,
        /// hover and pressed frames, as Button picks them.
        /// </summary>
        protected override void DrawV(SpriteBatch _SpriteBatch)
        {
            FrameRander.DrawFrame(Rec, new Rectangle(0, 0, GUI.Style.Frame.Width, GUI.Style.Frame.Height), Color.White, GUI.Style.Frame, _SpriteBatch);

            int Thumb = ThumbSize();
            Rectangle ThumbRec;
            if (Horizontal)
                ThumbRec = new Rectangle(Rec.X + (int)(Value * (Rec.Width - Thumb)), Rec.Y, Thumb, Thumb);
            else
                ThumbRec = new Rectangle(Rec.X, Rec.Y + (int)(Value * (Rec.Height - Thumb)), Thumb, Thumb);
            int w = GUI.Style.Button.Width / 3;
            int x = 0;
            if (MouseHover)
                x = w;
            if (PressedLeft)
                x = w * 2;
            FrameRander.DrawFrame(ThumbRec, new Rectangle(x, 0, w, GUI.Style.Button.Height), GUI.Style.Button, _SpriteBatch);
        }
    }
}
