/*
 * Drags an element while its left button is held and Moveble is set, turning pixel mouse deltas
 * into fractions of the parent's size. It refuses to start while the owner's Resizer is resizing,
 * and it stops once a resize begins, so the two never act together.
 */
namespace GUI
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class Mover
    {
        private GUIElement Owner;

        public bool Moveble = false;
        public bool Move = false;
        public bool MovebleHorizontal = true;
        public bool MovebleVertical = true;

        public event ElementEvent StartMoveEvent;
        public event ElementEvent StopMoveEvent;

        public Mover(GUIElement _Owner)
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

            // Movement runs before the start check below, so the element first moves on the call
            // after Move becomes true. Example: a 8 px move to the right under an 800 px wide
            // parent adds 8/800 = 0.01 to X. This delta matches percent units, which GUIValue uses
            // by default.
            if (Move)
            {
                Owner.Rectangle.Position += new Vector2(MovebleHorizontal?(_MouseState.X - _LastMouseState.X) * 1.0f / Owner.ParentElement.Rec.Width:0, MovebleVertical? (_MouseState.Y - _LastMouseState.Y) * 1.0f / Owner.ParentElement.Rec.Height:0);
                // Dragging ends on button release, when Moveble is cleared, or once the Resizer
                // takes over. StopMoveEvent fires once per drag.
                if (!Owner.PressedLeft || !Moveble || Owner.Resizer.Resize)
                {
                    Move = false;
                    if (StopMoveEvent != null)
                        StopMoveEvent(Owner);
                }
            }

            // A drag starts only when the mouse actually moved since the last state, so a click
            // without motion never sets Move.
            if (mouse_change && Owner.PressedLeft && Moveble && !Move && !Owner.Resizer.Resize)
            {
                Move = true;
                if (StartMoveEvent != null)
                    StartMoveEvent(Owner);
            }
        }


    }
}
