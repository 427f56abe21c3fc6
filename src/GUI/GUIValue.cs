/*
 * Holds one layout coordinate: a float read either as pixels or as a fraction of a reference size,
 * plus a placement type naming the edge or centre of the reference it is measured from.
 * GUIRectangle first calls CalcValueSize to get the element's pixel width or height. It then
 * passes that size to CalcValuePos, so the Before and centre types can subtract it and align the
 * element's far edge or middle with the reference point.
 */
namespace GUI
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    #region struct GUIValue

    /// <summary>
    /// This is a struct stored in fields, so writes such as Rectangle.Width.Units = Pixel change
    /// the stored value in place. Changing a copy held in a local would leave the rectangle
    /// untouched.
    /// </summary>
    public struct GUIValue
    {
        public float Value;
        public GUIValueTypes Type;
        public GUIValueUnits Units;
        
        public GUIValue(float _Value)
        {
            Value = _Value;
            Type = GUIValueTypes.AfterStart;
            Units = GUIValueUnits.Percent;
        }


        /// <summary>
        /// Percent example: with BeforeEnd, Value 0.1, parent position 0, parent size 800 and
        /// element size 200, the result is 0 + 0.9*800 - 200 = 520, so the element ends 80 px
        /// before the parent's end.
        /// </summary>
        public int CalcValuePos(int _ParentPos, int _ParentSize, int _Size)
        {
            int value = 0;
            switch (Units)
            { 
                case GUIValueUnits.Percent:
                    switch (Type)
                    {
                        case GUIValueTypes.BeforeStart:
                            // The element lies entirely before the reference start, and its far
                            // edge is Value*_ParentSize in front of it.
                            value = (int)(_ParentPos - Value * _ParentSize - _Size);
                            break;
                        case GUIValueTypes.AfterStart:
                            value = (int)(_ParentPos + Value * _ParentSize);
                            break;
                        case GUIValueTypes.BeforeCenter:
                            // _Size / 2 is integer division, so an element size of 201 subtracts
                            // 100. The float sum is then truncated toward zero by the cast.
                            value = (int)(_ParentPos + (0.5f - Value) * _ParentSize - (_Size / 2));
                            break;
                        case GUIValueTypes.Center:
                            value = (int)(_ParentPos + (0.5f + Value) * _ParentSize - (_Size / 2));
                            break;
                        case GUIValueTypes.AfterCenter:
                            value = (int)(_ParentPos + (0.5f + Value) * _ParentSize - (_Size / 2));
                            break;
                        case GUIValueTypes.BeforeEnd:
                            value = (int)(_ParentPos + (1f - Value) * _ParentSize - _Size);
                            break;
                        case GUIValueTypes.AfterEnd:
                            value = (int)(_ParentPos + (1f + Value) * _ParentSize);
                            break;
                    }
                    break;
                // Pixel example: with BeforeEnd, Value 10, parent position 50, parent size 300 and
                // element size 100, the result is 50 + 300 - 10 - 100 = 240.
                case GUIValueUnits.Pixel:
                    switch (Type)
                    {
                        case GUIValueTypes.BeforeStart:
                            value = (int)(_ParentPos - Value - _Size);
                            break;
                        case GUIValueTypes.AfterStart:
                            value = (int)(_ParentPos + Value);
                            break;
                        case GUIValueTypes.BeforeCenter:
                            value = (int)(_ParentPos + 0.5f*_ParentSize - Value - (_Size / 2));
                            break;
                        case GUIValueTypes.Center:
                            value = (int)(_ParentPos + 0.5f * _ParentSize + Value - (_Size / 2));
                            break;
                        case GUIValueTypes.AfterCenter:
                            value = (int)(_ParentPos + 0.5f * _ParentSize + Value - (_Size / 2));
                            break;
                        case GUIValueTypes.BeforeEnd:
                            value = (int)(_ParentPos + _ParentSize - Value - _Size);
                            break;
                        case GUIValueTypes.AfterEnd:
                            value = (int)(_ParentPos + _ParentSize + Value);
                            break;
                    }
                    break;
            }

            // Any Units or Type value not handled above leaves the result at 0.
            return value;
        }
        
        /// <summary>
        /// Percent example: Value 0.25 of 800 gives 200. The cast truncates, so 0.333 of 100 gives
        /// 33, and pixel values such as 12.9 give 12.
        /// </summary>
        public int CalcValueSize(int _ParentSize)
        {
            int value = 0;

            switch (Units)
            { 
                case GUIValueUnits.Pixel:
                    value = (int)Value;
                    break;
                case GUIValueUnits.Percent:
                    value =(int)(Value*_ParentSize);
                    break;
            }
            return value;
        }
    }

    #endregion
}
