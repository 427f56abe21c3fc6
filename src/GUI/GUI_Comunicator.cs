/*
 * Plain data holders that describe a size, a position, or a reference to another element. Each one
 * pairs a numeric value with its unit and, where present, a placement type. Referenced elements
 * are kept both as object links and as GUI_ID paths, so a link can be located again by path. The
 * Global and Local properties can only be written from inside their own class.
 */
namespace GUI
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    #region Size
    public class Size
    {
        public float X = 0;
        public float Y = 0;

        public Vector2 GlobalPixel { get; private set; }
        public Vector2 GlobalPercent { get; private set; }
        public Vector2 LocalPixel { get; private set; }
        public Vector2 LocalPercent { get; private set; }
    
    }
    #endregion
    #region Position
    public class Position
    {
        public float X = 0;
        public float Y = 0;
        /// <summary>
        /// Both axes use the PositionHorizontal type, each with its own value, unit, type and
        /// reference elements.
        /// </summary>
        public PositionHorizontal PositionHorizontal;
        public PositionHorizontal PositionVertica;

        public Vector2 GlobalPixel { get; private set; }
        public Vector2 GlobalPercent { get; private set; }
        public Vector2 LocalPixel { get; private set; }
        public Vector2 LocalPercent { get; private set; }

        public void Update()
        { 
        
        }
    }
    #endregion

    #region Stick
    public class Stick
    {
        public float Value = 0;
        public GUIElement MainElement=null;
        /// <summary>
        /// MainElementId and UnitElementId are the tree paths matching MainElement and UnitElement,
        /// usable with GUI.FindElement.
        /// </summary>
        public GUI_ID MainElementId;
        public GUIValueUnits Unit;
        public GUIElement UnitElement = null;
        public GUI_ID UnitElementId;
    }
    #endregion 

    #region PositionHorizontal

    public class PositionHorizontal
    {
        GUI Gui;
        public float Value;

        public GUIElement MainElement;
        public GUI_ID MainElementId;

        public GUIValueUnits Unit;
        public GUIValueTypes Type;

        public GUIElement UnitElement=null;
        public GUI_ID UnitElementId;

        public float GlobalPixel { get; private set; }
        public float GlobalPercent { get; private set; }
        public float LocalPixel { get; private set; }
        public float LocalPercent { get; private set; }

        public void Update()
        {
            if (MainElement == null)
                return;
        }
    }

    #endregion
}
