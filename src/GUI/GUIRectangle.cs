/*
 * Turns four relative GUIValues into an element's pixel rectangle, measured against the parent's
 * rectangle or, per axis, against a separate element it sticks to. The private Update handler is
 * subscribed to the UpdatedEvent of the parent and of each stick element, so a change in any of
 * them triggers a recalculation. When the result differs from the stored rectangle, UpdateEvent
 * fires into the owner's Updated handler, and the change can ripple on down the element tree.
 * Setting Position or Size writes the values and recalculates straight away.
 */
namespace GUI
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public class GUIRectangle
    {
        /// <summary>
        /// The last computed pixel rectangle. Update replaces it only when a new result differs,
        /// and the GUI root writes it directly.
        /// </summary>
        public Rectangle Rectangle;

        /// <summary>
        /// Reads back the raw X and Y values, not pixels. Setting both recomputes, so with percent
        /// units Position += (0.01, 0) moves the element right by 1% of its reference width.
        /// </summary>
        public Vector2 Position
        {
            get
            { return new Vector2(X.Value, Y.Value); }
            set
            {
                X.Value = value.X;
                Y.Value = value.Y;
                this.Update(Owner);
            }
        }

        public Vector2 Size
        {
            get
            { return new Vector2(Width.Value, Height.Value); }
            set
            {
                Width.Value = value.X;
                Height.Value = value.Y;
                this.Update(Owner);
            }
        }

        /// <summary>
        /// Each value starts as percent units with AfterStart placement, so a fresh rectangle sits
        /// at its reference's start and spans 100% of it.
        /// </summary>
        public GUIValue X = new GUIValue(0);
        public GUIValue Y = new GUIValue(0);
        public GUIValue Width = new GUIValue(1);
        public GUIValue Height = new GUIValue(1);

        /// <summary>
        /// Owner receives UpdateEvent. Parent is the owner's ParentElement captured in the
        /// constructor or in Set, and it is the default reference on both axes.
        /// </summary>
        private GUIElement Owner;
        private GUIElement Parent;

        private GUIElement StickHorizontal_=null;
        /// <summary>
        /// Setting a new stick element moves the Update subscription from the old one to the new
        /// one, so only the current stick element triggers recomputation. The setter itself does
        /// not recompute.
        /// </summary>
        public GUIElement StickHorizontal {
            get {
                return StickHorizontal_;
            }
            set {
                if (StickHorizontal_ != null)
                    StickHorizontal_.UpdatedEvent -= new ElementEvent(Update);
                StickHorizontal_ = value;
                if (StickHorizontal_ != null)
                    StickHorizontal_.UpdatedEvent += new ElementEvent(Update);
            }
        }
        private GUIElement StickVertical_=null;
        public GUIElement StickVertical
        {
            get
            {
                return StickVertical_;
            }
            set
            {
                if (StickVertical_ != null)
                    StickVertical_.UpdatedEvent -= new ElementEvent(Update);
                StickVertical_ = value;
                if (StickVertical_ != null)
                    StickVertical_.UpdatedEvent += new ElementEvent(Update);
            }
        }

        public event UpdateEvent UpdateEvent;

        /// <summary>
        /// An owner with no parent returns early, so Rectangle keeps its default until it is
        /// assigned or Position or Size is set.
        /// </summary>
        public GUIRectangle(GUIElement _Owner)
        {
            Owner = _Owner;
            this.UpdateEvent += new UpdateEvent(Owner.Updated);
            GUIElement tmpParent = Owner.ParentElement;
            if (Parent != null)
                Parent.UpdatedEvent -= new ElementEvent(Update);

            if (tmpParent == null)
                return;
            Parent = tmpParent;
            Parent.UpdatedEvent += new ElementEvent(Update);
            if (Owner != null)
                Update(Owner);
        }

        /// <summary>
        /// Removes the old owner handler and the old parent subscription before binding new ones,
        /// so repeated calls don't stack duplicate handlers. Removal works with a freshly created
        /// delegate because delegates compare by target and method.
        /// </summary>
        public void Set(GUIElement _Owner)
        {
            if (Owner != null)
                this.UpdateEvent -= new UpdateEvent(Owner.Updated);

            Owner = _Owner;
            this.UpdateEvent += new UpdateEvent(Owner.Updated);
            GUIElement tmpParent = Owner.ParentElement;
            if (Parent != null)
                Parent.UpdatedEvent -= new ElementEvent(Update);

            Parent = tmpParent;
            if (tmpParent == null)
                return;
            Parent.UpdatedEvent += new ElementEvent(Update);
            if (Owner != null)
                Update(Owner);
        }

        /// <summary>
        /// Example: with Parent.Rec = (0,0,800,600), Width = 0.5 percent gives a width of 400, and
        /// X = 0.1 AfterStart gives x = 0 + 0.1*800 = 80.
        /// </summary>
        private void Update(GUIElement _Element)
        {
            Rectangle ParentStickHorizontalRec = new Rectangle(0, 0, 1, 1);
            Rectangle ParentStickVerticalRec = new Rectangle(0, 0, 1, 1);

            // A stick element overrides the parent for its axis. With neither present, the 1x1
            // rectangle at the origin is used, so percent values shrink to 0 or 1 pixel.
            if (Parent != null)
            {
                ParentStickHorizontalRec = StickHorizontal_==null? Parent.Rec:StickHorizontal_.Rec;
                ParentStickVerticalRec = StickVertical_ == null ? Parent.Rec : StickVertical_.Rec;
            }
            else
            {
                ParentStickHorizontalRec = StickHorizontal_ == null ? new Rectangle(0, 0, 1, 1) : StickHorizontal_.Rec;
                ParentStickVerticalRec = StickVertical_ == null ? new Rectangle(0, 0, 1, 1) : StickVertical_.Rec;
            }


            int rx, ry;
            int width = Width.CalcValueSize(ParentStickVerticalRec.Width);
            int height = Height.CalcValueSize(ParentStickHorizontalRec.Height);

            rx = X.CalcValuePos(ParentStickHorizontalRec.X, ParentStickHorizontalRec.Width, width);
            ry = Y.CalcValuePos(ParentStickVerticalRec.Y, ParentStickVerticalRec.Height, height);

            Rectangle nR = new Rectangle(rx, ry, width, height);
            // Raising the event only on a real change stops the owner and its children from
            // recalculating when nothing moved.
            if (nR != Rectangle)
            {
                Rectangle = nR;
                if (UpdateEvent != null)
                    UpdateEvent();
            }
        }

        #region Save and Load

        public List<byte[]> Save()
        {
            List<byte[]> save = new List<byte[]>();

            return save;
        }

        /// <summary>
        /// Advances the caller's index past two entries of _Data without reading them, which keeps
        /// the index in step for whoever reads next.
        /// </summary>
        public void Load(List<byte[]> _Data, ref int _Start)
        {
            _Start++;
            _Start++;
        }

        #endregion
    }
}
