/*
 * Owns the root element sized to the viewport and acts as the per-frame entry point. Update feeds
 * a mouse state down through MainElement, building it from touch input when touches are present.
 * Draw renders the whole tree inside one SpriteBatch Begin/End pair. Elements call back in for
 * selection and simulated key presses, and Save/Load turn the tree into one byte array and back.
 */
namespace GUI
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Input.Touch;

    #region GUI class
    public class GUI
    {
        #region [ - Variables - ]

        public GraphicsDevice GraphicsDevice;
        public int Width;
        public int Height;
        SpriteBatch SpriteBatch;
        public GUIElement MainElement;
        public RenderTarget2D GuiScreen;
        public Style Style;

        public event ElementEvent SelectEvent;

        public GUIElement SelectElement;

        /// <summary>
        /// The shown code never assigns this field; Width and Height carry the viewport size
        /// instead.
        /// </summary>
        public Point Resolution; // Resolution of Screen

        Vector2 LastTouchPosition = Vector2.Zero;

        #endregion
        #region [ - Initialize - ]

        public GUI(GraphicsDevice _GraphicsDevice, SpriteBatch _SpriteBatch)
        {
            GraphicsDevice = _GraphicsDevice;
            SpriteBatch = _SpriteBatch;
            // The render target matches the viewport size. Draw locks on it, so a Draw call and
            // any other code locking the same object never overlap.
            GuiScreen = new RenderTarget2D(GraphicsDevice, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.None);

            MainElement = new GUIElement();
            Style = new Style();
            // The root has an empty ID and a null parent, so its GUIRectangle never recalculates
            // from a parent. For this reason its pixel rectangle is assigned directly on the next
            // lines.
            MainElement.SetElement(0, 0, new GUI_ID(), null, this);
            MainElement.Rectangle.Size = Vector2.One;
            MainElement.Rectangle.Rectangle = new Rectangle(0, 0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            // Pixel units make the root's width and height literal pixel counts, so the viewport
            // size assigned in Update passes through CalcValueSize unchanged.
            MainElement.Rectangle.Width.Units = GUIValueUnits.Pixel;
            MainElement.Rectangle.Height.Units = GUIValueUnits.Pixel;
            Width = GraphicsDevice.Viewport.Width;
            Height = GraphicsDevice.Viewport.Height;
        }

        /// <summary>
        /// Rebuilds the root without rebuilding the Style, and sizes it from the viewport through
        /// Size rather than by assigning the rectangle.
        /// </summary>
        public void Reset()
        {
            MainElement = new GUIElement();
            MainElement.SetElement(0, 0, new GUI_ID(), null, this);
            MainElement.Rectangle.Size = new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            MainElement.Rectangle.Width.Units = GUIValueUnits.Pixel;
            MainElement.Rectangle.Height.Units = GUIValueUnits.Pixel;
            MainElement.Physical = true;
        }

        #endregion
        #region [ - Main Functions - ]

        #region Draw

        public void Draw()
        {
            lock (GuiScreen)
            {
                SpriteBatch.Begin();
                MainElement.Draw(SpriteBatch);
                SpriteBatch.End();
            }
        }

        #endregion
        #region Update

        public void Update(TouchCollection _TouchCollection)
        {
            MouseState ms = Mouse.GetState();

            // Only the first touch is used. It counts as a pressed left button only while in the
            // Moved state, so a fresh Pressed touch reaches elements as a released button on its
            // first frame.
            if (_TouchCollection.Count != 0)
            {
                ms = new MouseState((int)_TouchCollection[0].Position.X, (int)_TouchCollection[0].Position.Y, ms.ScrollWheelValue,
                    _TouchCollection[0].State == TouchLocationState.Moved ? ButtonState.Pressed : ButtonState.Released,
                    ms.MiddleButton, ms.RightButton, ms.XButton1, ms.XButton2);
                LastTouchPosition = _TouchCollection[0].Position;
            }
            else
            {
                // After the touches end, one frame reports a released button at the last touch
                // point, so the element under the finger sees the release. A touch exactly at
                // (0,0) is indistinguishable from no previous touch.
                if (LastTouchPosition != Vector2.Zero)
                {
                    ms = new MouseState((int)LastTouchPosition.X, (int)LastTouchPosition.Y, ms.ScrollWheelValue,
                        ButtonState.Released,
                        ms.MiddleButton, ms.RightButton, ms.XButton1, ms.XButton2);
                }
                LastTouchPosition = Vector2.Zero;
            }

            Width = GraphicsDevice.Viewport.Width;
            Height = GraphicsDevice.Viewport.Height;

            // Re-sizing the root every frame follows viewport changes. Because of the change check
            // in GUIRectangle, children recalculate only when the size really changes.
            MainElement.Rectangle.Size = new Vector2(Width, Height);

            MainElement.Update(ms, false);
        }

        public void Update(MouseState _MouseState)
        {
            Width = GraphicsDevice.Viewport.Width;
            Height = GraphicsDevice.Viewport.Height;

            MainElement.Rectangle.Size = new Vector2(Width, Height);

            MainElement.Update(_MouseState, false);
        }


        public GUIElement FindElement(GUI_ID _ID)
        {
            return MainElement.FindElement(_ID);
        }

        public List<GUIElement> CreateElementsList()
        {
            if (MainElement == null)
                return null;

            return MainElement.CreateChildrensList();
        }

        #endregion
        #region Select Element

        public void ElementSelect(GUIElement _Element)
        {
            SelectElement = _Element;

            if (SelectEvent != null)
                SelectEvent(_Element);
        }

        #endregion
        #region Mouse Move

        public void ElementMouseMove(MouseState _Last, MouseState _Curr, GUIElement _Element)
        {

        }

        #endregion
        #region Save

        /// <summary>
        /// The element tree yields a list of byte arrays, which the helper packs into a single
        /// array. Load reverses this with the matching helper.
        /// </summary>
        public byte[] Save()
        {
            if (MainElement == null)
                return null;

            return Data_Helper.DataHalper.ArrayFromListArray(MainElement.Save());
        }

        public void Load(byte[] _Data)
        {
            List<byte[]> lArray = Data_Helper.DataHalper.ListArrayFromArray(_Data);
            int index = 0;
            MainElement = GUIElement.Load(lArray, ref index);
            // After loading, the root is re-bound to this GUI with an empty ID and no parent, as
            // in the constructor.
            MainElement.SetElement(0, 0, new GUI_ID(), null, this);
        }

        #endregion

        #region Simulate Key Press

        public delegate void KayEvent(string _Kays);

        public event KayEvent KaysPrassed;

        /// <summary>
        /// Raises KaysPrassed with the given string. With no subscribers, nothing happens.
        /// </summary>
        public void SimulateKayPress(string _Kays)
        {
            if (KaysPrassed != null)
                KaysPrassed(_Kays);
        }

        #endregion

        #endregion
    }

    #endregion

    #region GUIElementContainer

    /// <summary>
    /// Pairs an element with its tree path.
    /// </summary>
    public class GUIElementContainer
    {
        public GUIElement Element;
        public GUI_ID ID;
    }

    #endregion
}
