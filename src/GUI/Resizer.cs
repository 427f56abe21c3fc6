/*
 * Resizes an element by dragging one of eight border zones, each ResizeBorder pixels thick. Each
 * mouse update first checks whether a drag should start: StartResize picks the zone under the
 * previous mouse position. While Resize is set, UpdateResize turns each mouse delta into changes
 * of the relative position and size, so the opposite edges stay put. A resize cannot start while
 * the owner's Mover is dragging, and the Mover in turn stops when Resize is set.
 */
namespace GUI
{
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class Resizer
    {
        private GUIElement Owner;

        public bool Resizeble = false;
        public bool Resize = false;

        public event ElementEvent StartResizeEvent;
        public event ElementEvent StopResizeEvent;

        /// <summary>
        /// Thickness of each grab zone in pixels. The edge zones span the element's length minus
        /// two corner squares.
        /// </summary>
        public int ResizeBorder = 7;
        /// <summary>
        /// Zone codes run clockwise from the top left: 0 top-left corner, 1 top edge, 2 top-right,
        /// 3 right edge, 4 bottom-right, 5 bottom edge, 6 bottom-left, 7 left edge. -1 means no
        /// zone.
        /// </summary>
        public int ResizeType;

        public Resizer(GUIElement _Owner)
        {
            Owner = _Owner;
        }

        public void UpdateMouse(MouseState _LastMouseState, MouseState _MouseState)
        {
            if (Owner == null)
                return;

            if (Owner.ParentElement == null)
                return;

            bool mouse_change = !((_MouseState.X == _LastMouseState.X)
                                    && (_MouseState.Y == _LastMouseState.Y));

            // If the start succeeds, Resize is set and the block below applies the same mouse
            // delta in this call.
            if (mouse_change && Owner.PressedLeft && Resizeble && !Owner.Mover.Move && !Resize)
            {
                StartResize(_LastMouseState, _MouseState);

            }
            if (Resize)
            {
                UpdateResize(_LastMouseState, _MouseState);
            }
        }

        private void StartResize(MouseState _LastMouseState,MouseState _MouseState)
        {

            ResizeType = -1;
            // Hit-testing uses the previous position, where the drag began, not the current one.
            Point p = new Point(_LastMouseState.X, _LastMouseState.Y);
            Rectangle r = new Rectangle(
                             Owner.Rec.X,
                                  Owner.Rec.Y,
                                  ResizeBorder,
                                  ResizeBorder);
            // Example: for an element at (100,100,200,150) with a border of 7, the top-left square
            // covers x 100 to 106 and y 100 to 106, so a press at (103,104) selects 0.
            // Rectangle.Contains excludes the right and bottom limits.
            if (r.Contains(p))
            {
                ResizeType = 0;
            }

            r = new Rectangle(
                             Owner.Rec.X + ResizeBorder,
                                  Owner.Rec.Y,
                                  Owner.Rec.Width - (2 * ResizeBorder),
                                  ResizeBorder);
            if (r.Contains(p))
            {
                ResizeType = 1;
            }

            // The tests run in sequence, so where zones overlap on small elements, the last match
            // sets ResizeType.
            r = new Rectangle(
                            Owner.Rec.Right-ResizeBorder,
                                  Owner.Rec.Y,
                                  ResizeBorder,
                                  ResizeBorder);
            if (r.Contains(p))
            {
                ResizeType = 2;
            }

            r = new Rectangle(
                            Owner.Rec.Right - ResizeBorder,
                                  Owner.Rec.Y + ResizeBorder,
                                  ResizeBorder,
                    Owner.Rec.Height - (2 * ResizeBorder));
            if (r.Contains(p))
            {
                ResizeType = 3;
            }

            r = new Rectangle(
                            Owner.Rec.Right - ResizeBorder,
                                       Owner.Rec.Bottom - ResizeBorder,
                                  ResizeBorder,
                                  ResizeBorder);
            if (r.Contains(p))
            {
                ResizeType = 4;
            }

            r = new Rectangle(
                             Owner.Rec.X + ResizeBorder,
                                  Owner.Rec.Bottom - ResizeBorder,
                                  Owner.Rec.Width - (2 * ResizeBorder),
                                  ResizeBorder);
            if (r.Contains(p))
            {
                ResizeType = 5;
            }

            r = new Rectangle(
                             Owner.Rec.X,
                                  Owner.Rec.Bottom - ResizeBorder,
                                  ResizeBorder,
                                  ResizeBorder);
            if (r.Contains(p))
            {
                ResizeType = 6;
            }

            r = new Rectangle(
                             Owner.Rec.X,
                                  Owner.Rec.Y + ResizeBorder,
                                  ResizeBorder,
                                  Owner.Rec.Height - (2 * ResizeBorder));
            if (r.Contains(p))
            {
                ResizeType = 7;
            }

            // A press inside the element but outside every zone starts nothing, and the next mouse
            // change tests again.
            if (ResizeType == -1)
            {
                return;
            }

            Resize = true;

            if (StartResizeEvent != null)
                StartResizeEvent(Owner);
        }

        /// <summary>
        /// Releasing the button or clearing Resizeble ends the resize and skips the final delta.
        /// Otherwise each zone applies the delta, divided by the parent's pixel size, to the
        /// owner's relative position and size.
        /// </summary>
        void UpdateResize(MouseState _LastMouseState, MouseState _MouseState)
        {
            if (!Owner.PressedLeft || !Resizeble)
            {
                Resize = false;
                if (StopResizeEvent != null)
                    StopResizeEvent(Owner);
                return;
            }
            switch (ResizeType)
            {
                case 0:
                    // Top-left: moving the origin by the delta and shrinking the size by the same
                    // amount keeps the right and bottom edges fixed. Example: a -10 px drag under
                    // an 800 px parent moves X by -0.0125 and grows the width by 0.0125.
                    Owner.Rectangle.Position += new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    Owner.Rectangle.Size -= new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    break;
                case 1:
                    Owner.Rectangle.Position += new Vector2(0, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    Owner.Rectangle.Size -= new Vector2(0, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    break;
                case 2:
                    Owner.Rectangle.Position += new Vector2(0, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    // Top-right: the top moves with the mouse and the height shrinks to match,
                    // while the width grows by the X delta because of the negated term.
                    Owner.Rectangle.Size -= new Vector2(-(_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    break;
                case 3:
                    // The right, bottom-right and bottom zones keep the origin and only grow or
                    // shrink the size.
                    Owner.Rectangle.Size += new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, 0);
                    break;
                case 4:
                    Owner.Rectangle.Size += new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    break;
                case 5:
                    Owner.Rectangle.Size += new Vector2(0, (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    break;
                case 6:
                    Owner.Rectangle.Position += new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, 0);
                    // Bottom-left: the left edge moves and the width shrinks to match, while the
                    // height grows by the Y delta because of the negated term.
                    Owner.Rectangle.Size -= new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, -(_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height);
                    break;
                case 7:
                    // Left edge: the origin shifts by the X delta and the width shrinks by the
                    // same amount, so the right edge stays put.
                    Owner.Rectangle.Position += new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, 0);
                    Owner.Rectangle.Size -= new Vector2((_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width, 0);
                    break;
            }
        }
    }
}
