/*
 * A node in a tree of GUI elements that handles parent links, mouse input, drawing, redraw
 * tracking, binary saving and HTML export. Parent, GUI and child ids are kept in step by
 * SetElement, which Add calls and which recurses through the subtree. Each frame Update visits
 * children last to first and then the element itself, passing a closed flag so the first element
 * under the pointer claims the mouse and those behind it see no hover. Draw visits in the opposite
 * order, so the element drawn on top is the one that gets input first. Save and the static Load
 * share one positional byte-array layout keyed by a type tag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;

namespace GUI
{
	public delegate void ElementEvent(GUIElement _Element);
	public delegate void ElementMouseMoveEvent(MouseState _LastMouseState, MouseState _MouseState, GUIElement _Element);

	public class GUIElement
	{
		public string Name;
		/// <summary>
		/// Depth in the tree: SetElement makes it one more than the parent's, and FindElement uses
		/// it as the index into the id path.
		/// </summary>
		public int Level;
		public int IDLocal;
		/// <summary>
		/// Path of local ids from the root, built by SetElement from the parent's IDFull plus
		/// IDLocal.
		/// </summary>
		public GUI_ID IDFull;

		public GUI GUI;
		public GUIRectangle Rectangle;
        public GUIElement ParentElement;
        /// <summary>
        /// Save writes each stick target as its IDFull, followed by a one-byte type and a float
        /// shift.
        /// </summary>
        public GUIElement StickHorizontalElement;
        public byte StickHorizontalType;
        public float StickHorizontalShift;
        public GUIElement StickVerticalElement;
        public byte StickVerticalType;
        public float StickVerticalShift;

		public List<GUIElement> Elements = new List<GUIElement>();

		/// <summary>
		/// Set by Updated and cleared for a whole subtree by ResetDraw; CreateUpdatedList reports
		/// the highest flagged elements.
		/// </summary>
		public bool NeedToDraw;
		public bool Enable = true;
		public bool Visible = true;
		public bool Select;
		/// <summary>
		/// Only Physical elements take part in mouse handling in Update; others still pass their
		/// children's result upward.
		/// </summary>
		public bool Physical;
		public bool DebugMod;
		public bool PositionLocal = true;

		public Mover Mover;
		public Resizer Resizer;

        public event ElementEvent SelectEvent;
		public bool MouseHover;
		public bool PressedLeft;
        public event ElementEvent PressedLeftEvent;
        public event ElementEvent ReleasedLeftEvent;
		public bool PressedRight;
        public event ElementEvent PressedRightEvent;
        public event ElementEvent ReleasedRightEvent;
        public event ElementEvent ClickLeftEvent;
        public event ElementEvent DrawEvent;
        public event ElementEvent UpdatedEvent;

        public event ElementEvent UnSelectEvent;
        public event ElementEvent MouseOnEvent;
        public event ElementEvent MouseOffEvent;
        public event ElementMouseMoveEvent MouseMoveEvent;

        /// <summary>
        /// Read-only view of the rectangle computed by GUIRectangle; every hit test and drawing
        /// call here uses it.
        /// </summary>
        public Rectangle Rec
        {
            get { return Rectangle.Rectangle; }
            private set { }
        }
		/// <summary>
		/// Mouse state from the previous UpdateMouse call, used to detect button edges and whether
		/// the pointer was already inside.
		/// </summary>
		MouseState LastMouseState;

		public GUIElement()
		{
			Mover = new Mover(this);
			Resizer = new Resizer(this);
            Rectangle = new GUIRectangle(this);
		}

		/// <summary>
		/// The child's local id is its index in Elements, as SetElement numbers re-linked children.
		/// </summary>
		public void Add(GUIElement _Element)
		{
			Elements.Add(_Element);
			_Element.SetElement(Level, Elements.Count - 1, IDFull, this, GUI);
		}
		/// <summary>
		/// Re-links this element to a parent and GUI, first unhooking handlers from the previous
		/// ones so repeated calls never subscribe twice. With a null _GUI no handlers are attached;
		/// they are once the tree is added to a GUI. Children are re-linked in turn so their Level
		/// and IDFull follow this element's.
		/// </summary>
		public virtual void SetElement(int _Level, int _IDLocal, GUI_ID _ID, GUIElement _Parent, GUI _GUI)
		{
			Level = _Level + 1;
			IDLocal = _IDLocal;
			IDFull = new GUI_ID(_ID, _IDLocal);

            if (ParentElement != null)
                ParentElement.UpdatedEvent -= UpdatedParent;
			ParentElement = _Parent;
            if (_Parent != null)
                _Parent.UpdatedEvent += UpdatedParent;
			if (GUI != null)
			{
				SelectEvent -= GUI.ElementSelect;
				MouseMoveEvent -= GUI.ElementMouseMove;
				GUI.KaysPrassed -= KaysPrassed;
			}
			GUI = _GUI;
			if (GUI != null)
			{
				SelectEvent += GUI.ElementSelect;
				MouseMoveEvent += GUI.ElementMouseMove;
				GUI.KaysPrassed += KaysPrassed;
			}

			// Children take their index in Elements as IDLocal, so their ids change if Elements is
			// reordered and SetElement runs again.
			for (int i = 0; i < Elements.Count; i++)
			{
				Elements[i].SetElement(Level, i, IDFull, this, GUI);
			}
			// Runs after all children are re-linked, so each child's Rectangle.Set has already run
			// before the parent's.
			Rectangle.Set(this);
		}

		/// <summary>
		/// Hidden elements skip their whole subtree. The element's own look is drawn first, then
		/// children in list order so later children lie on top. The blue selection frame comes
		/// next, 5 pixels outside Rec on every side, and DrawEvent is raised last.
		/// </summary>
		public void Draw(SpriteBatch _SpriteBatch)
		{
			if (!Visible)
				return;
			DrawV(_SpriteBatch);
			for (int i = 0; i < Elements.Count; i++)
				Elements[i].Draw(_SpriteBatch);
			if(Select)
				FrameRander.DrawFrame(new Rectangle(Rec.X - 5, Rec.Y - 5, Rec.Width + 10, Rec.Height + 10), new Rectangle(0, 0, GUI.Style.Frame.Width, GUI.Style.Frame.Height), Color.Blue, GUI.Style.Frame, _SpriteBatch);
            if (DrawEvent != null)
                DrawEvent(this);
		}
		protected virtual void DrawV(SpriteBatch _SpriteBatch)
		{
		}

		/// <summary>
		/// Has the ElementEvent signature so it can be subscribed directly to the element's own
		/// events, as Button does.
		/// </summary>
		protected void UpdatedThis(GUIElement _Element)
		{
			Updated();
		}
		/// <summary>
		/// Marks this element for redraw and notifies UpdatedEvent subscribers, which include each
		/// child's UpdatedParent once SetElement has linked them.
		/// </summary>
		public void Updated()
		{
			NeedToDraw = true;
            if (UpdatedEvent != null)
                UpdatedEvent(this);
		}

		/// <summary>
		/// Walks down by taking IDs[Level] at each depth and stops once Level reaches the length
		/// of the path, which is the Level of the element it names.
		/// </summary>
		public GUIElement FindElement(GUI_ID _ID)
		{
			if (Level >= _ID.IDs.Count)
				return this;
				return Elements[_ID.IDs[Level]].FindElement(_ID);
		}

		/// <summary>
		/// Lists all direct children first, then each child's descendants in turn. For children A
		/// (with child A1) and B (with child B1) the order is A, B, A1, B1.
		/// </summary>
		public List<GUIElement> CreateChildrensList()
		{
			List<GUIElement> New = new List<GUIElement>(Elements);
			for (int i = 0; i < Elements.Count; i++)
			{
				New.AddRange(Elements[i].CreateChildrensList());
			}
			return New;
		}
		/// <summary>
		/// A flagged element stands for its whole subtree, so its children are not visited;
		/// unflagged elements pass the request down.
		/// </summary>
		public List<GUIElement> CreateUpdatedList()
		{
            List<GUIElement> _UpdatedList = new List<GUIElement>();

			if (NeedToDraw)
				_UpdatedList.Add(this);
			else for (int i = 0; i < Elements.Count; i++)
					_UpdatedList.AddRange(Elements[i].CreateUpdatedList());

			return _UpdatedList;
		}
		public void ResetDraw()
		{
			NeedToDraw = false;
			for (int i = 0; i < Elements.Count; i++)
				Elements[i].ResetDraw();
		}


		/// <summary>
		/// Returns true once the mouse has been claimed by this element or anything visited before
		/// it. Children are visited from last to first, matching Draw's stacking. If the top child
		/// returns true, the children beneath it and this element receive _Closed as true, so their
		/// current hit becomes false. A true incoming _Closed is never reset.
		/// </summary>
		public bool Update(MouseState _MouseState, bool _Closed)
		{
			for (int i = Elements.Count - 1; i >= 0; i--)
			{
				bool closed = Elements[i].Update(_MouseState, _Closed);
				_Closed = _Closed ? true : closed;
			}
			bool closedHere = false;
			if (Physical)
				closedHere = UpdateMouse(_MouseState, _Closed);
			if ( closedHere)
				return true;
			return _Closed;
		}
		/// <summary>
		/// Mover and Resizer see every frame before any early return, even when the element is
		/// disabled.
		/// </summary>
		private bool UpdateMouse(MouseState _MouseState, bool _Closed)
		{
            Resizer.UpdateMouse(LastMouseState, _MouseState);
			Mover.UpdateMouse(LastMouseState, _MouseState);
			// last is the raw hit from the previous frame; current is also forced false when
			// something in front has claimed the mouse.
			bool last = Rec.Contains(new Point(LastMouseState.X, LastMouseState.Y));
			bool current = Rec.Contains(new Point(_MouseState.X, _MouseState.Y)) && !_Closed;
            
			// A disabled element still blocks the mouse for elements behind it but changes no
			// hover, press or select state and fires no events.
			if (!Enable)
				return _Closed ? true : current;

			bool lastMouseHover = MouseHover;
			MouseHover = current;
			if (MouseHover && !lastMouseHover && MouseOnEvent != null)
				MouseOnEvent(this);
			if (!MouseHover)
				if (lastMouseHover && MouseOffEvent != null)
					MouseOffEvent(this);

			// A left click needs the button to have been pressed on this element and the pointer
			// to be inside on both this frame and the previous one.
			if (_MouseState.LeftButton == ButtonState.Released && PressedLeft)
			{
				PressedLeft = false;
                if (ReleasedLeftEvent != null)
                    ReleasedLeftEvent(this);
				if (last)
					if (current && ClickLeftEvent != null)
						ClickLeftEvent(this);
			}
			if (_MouseState.RightButton == ButtonState.Released && PressedRight)
			{
				PressedRight = false;
                if (ReleasedRightEvent != null) 
                    ReleasedRightEvent(this);
			}
			// Presses count only on the frame the button goes from released to pressed, and only
			// inside the element. Either button also selects it and raises SelectEvent, which
			// SetElement routes to the GUI.
			if (LastMouseState.LeftButton == ButtonState.Released && _MouseState.LeftButton == ButtonState.Pressed)
			{
				if (current)
				{
					PressedLeft = true;
                    if (PressedLeftEvent != null) 
                        PressedLeftEvent(this);

					if (!Select)
					{
						Select = true;
                        if (SelectEvent != null) 
                            SelectEvent(this);
					}
				}
			}
			if (LastMouseState.RightButton == ButtonState.Released && _MouseState.RightButton == ButtonState.Pressed)
			{
				if (current)
				{
					PressedRight = true;
                    if (PressedRightEvent != null) 
                        PressedRightEvent(this);

					if (!Select)
					{
						Select = true;
                        if (SelectEvent != null) 
                            SelectEvent(this);
					}
				}
			}
			// Only a left press outside deselects; a right press outside leaves Select as it is.
			if (LastMouseState.LeftButton == ButtonState.Released && _MouseState.LeftButton == ButtonState.Pressed && !current)
			{
				if (Select)
				{
					Select = false;
                    if (UnSelectEvent != null)
                        UnSelectEvent(this);
				}
			}
			// MouseMoveEvent fires every frame the pointer stays inside, whether or not it moved;
			// SetElement wires it to the GUI.
			if (last)
			{
				if (current)
                    if (MouseMoveEvent != null) 
                        MouseMoveEvent(LastMouseState, _MouseState, this);
			}
			LastMouseState = _MouseState;

			if (current)
				return true;
			return _Closed;
		}

		private void UpdatedParent(GUIElement _Parent)
		{
        }
		/// <summary>
		/// Unsubscribes from any element whose update arrives after it has stopped being the stick
		/// target; updates from the current target do nothing here.
		/// </summary>
		private void UpdatedStickHorizontal(GUIElement _Horizontal)
		{
			if (_Horizontal != this.StickHorizontalElement)
				_Horizontal.UpdatedEvent -= UpdatedStickHorizontal;
		}
		private void UpdatedStickVertical(GUIElement _Vertical)
		{
			if (_Vertical != StickVerticalElement)
				_Vertical.UpdatedEvent -= UpdatedStickVertical;
		}

		public virtual void KaysPrassed(string _Kays)
		{

		}

		public override string ToString()
		{
			string text = "";
			text += Name;
			text += "    ";
			text += "Level: ";
			text += Level;
			text += "    ";
			text += "ID: ";
			text += IDLocal;
			return text;
		}

		/// <summary>
		/// Layout is type tag 0, then the name (an empty array for null), then the rectangle
		/// entries. Each axis then adds the stick element's IDFull (an empty array if none), a
		/// one-byte type and a four-byte shift. The child count and each child's full record come
		/// last. Subclasses prepend their own tag and fields, so Load must walk the same order.
		/// </summary>
		public virtual List<byte[]> Save()
		{
			List<byte[]> Data = new List<byte[]>();
            Data.Add(BitConverter.GetBytes(0));
            if (Name == null)
                Data.Add(new byte[0]);
            else
                Data.Add(Data_Helper.DataHalper.StringToBytes(Name));
			Data.AddRange(Rectangle.Save());
            if (StickHorizontalElement != null)
                Data.Add(StickHorizontalElement.IDFull.Save());
            else Data.Add(new byte[0]);
            Data.Add(new byte[1] { StickHorizontalType});
            Data.Add(BitConverter.GetBytes(StickHorizontalShift));
            if (StickVerticalElement != null)
                Data.Add(StickVerticalElement.IDFull.Save());
            else Data.Add(new byte[0]);
            Data.Add(new byte[1] { StickVerticalType});
            Data.Add(BitConverter.GetBytes(StickVerticalShift));
			Data.Add(BitConverter.GetBytes(Elements.Count));
			for (int i = 0; i < Elements.Count; i++)
			{
				Data.AddRange(Elements[i].Save());
			}
			return Data;
		}
		/// <summary>
		/// Returns the index just past this element's record. The two groups of three entries after
		/// the rectangle are the stick id, type and shift for each axis; they are stepped over
		/// here. Children are rebuilt through the static Load, which picks the class from each
		/// child's type tag.
		/// </summary>
		public virtual int Load(List<byte[]> _Data, int _Start)
		{
			int Start = _Start;
            Start++; //Type;
            if (_Data[Start].Length == 0)
                Name = null;
            else
                Name = Data_Helper.DataHalper.BytesToString(_Data[Start]);
            Start++;
            Rectangle.Load(_Data,ref Start);
            if (_Data[Start].Length == 0)
            {
                Start += 3;
            }
            else
            {
                Start += 3;
            }
            if (_Data[Start].Length == 0)
            {
                Start += 3;
            }
            else
            {
                Start += 3;
            }
            int Count = BitConverter.ToInt32(_Data[Start], 0); Start++;
            for (int i = 0; i < Count; i++)
            {
                Elements.Add(Load(_Data, ref Start));
            }
            return Start;
		}
		
        /// <summary>
        /// Reads the tag at _Start without advancing; the chosen class's Load skips it. Tags 0 to 3
        /// map to GUIElement, Button, Form and Frame; any other tag yields null and leaves _Start
        /// unchanged.
        /// </summary>
        public static GUIElement Load(List<byte[]> _Data, ref int _Start)
        {
            GUIElement Element = null;
            int Type = BitConverter.ToInt32(_Data[_Start], 0);
            switch (Type)
            {
                case 0:
                    Element = new GUIElement();
                    break;
                case 1:
                    Element = new Button();
                    break;
                case 2:
                    Element = new Form();
                    break;
                case 3:
                    Element = new Frame();
                    break;
            }
            if (Element != null)
                _Start = Element.Load(_Data, _Start);
            return Element;
        }

		/// <summary>
		/// Sets the flag on this element and every descendant; ExitDebugMod clears it the same way.
		/// </summary>
		public virtual void EnterDebugMod()
		{
			DebugMod = true;
			for (int i = 0; i < Elements.Count; i++)
				Elements[i].EnterDebugMod();
		}
		public virtual void ExitDebugMod()
		{
			DebugMod = false;
			for (int i = 0; i < Elements.Count; i++)
				Elements[i].ExitDebugMod();
		}

        /// <summary>
        /// Each element becomes a fixed-position div whose id contains IDFull, with its children's
        /// divs nested inside. CSS borders sit outside the content box, so shifting top and left by
        /// the border width keeps the inner area on Rec: 3 pixels when selected, 1 otherwise.
        /// _Params, if given, is inserted as extra attributes before the style.
        /// </summary>
        public List<string> GenHTML(string _Params)
        {
            List<string> Data = new List<string>();

            Data.Add("  <div id=\"element" + IDFull.ToString() + "\" ");
            if (_Params != null)
                Data.Add(_Params);
            Data.Add("style=\"");
            if (Select)
                Data.Add("border: solid 3px blue;");
            else
                Data.Add("border: solid 1px black;");

            Data.Add("position: fixed;");
            Data.Add("background: rgba(255, 255, 255, 0.3);");
            if (Select)
            {
                Data.Add("top: " + (Rec.Y - 3) + "px;" );
                Data.Add("left: " + (Rec.X - 3) + "px;" );
            }
            else
            {
                Data.Add("top: " + (Rec.Y - 1) + "px;" );
                Data.Add("left: " + (Rec.X - 1) + "px;");
            }
            Data.Add("width: " + Rec.Width + "px;");
            Data.Add("height: " + Rec.Height + "px");

            Data.Add("\" ");
            Data.Add(">\r\n");
            Data.AddRange(GenHTMLBody());
            for (int i = 0; i < Elements.Count; i++)
            {
                Data.AddRange(Elements[i].GenHTML());
            }
            Data.Add("</div>\r\n");
            return Data;
        }
        public List<string> GenHTML()
        {
            return GenHTML(null);
        }
        protected virtual string GenHTMLStyle()
        {
            return "";
        }
        /// <summary>
        /// Subclasses return markup placed inside the div before the children's divs; the base
        /// element adds nothing.
        /// </summary>
        protected virtual List<string> GenHTMLBody()
        {
            return new List<string>();
        }
	}
}
