/*
 * Copies a Wheel's setup (geometry, radius, spring and damping rates and role flags) into a struct
 * and back, and converts the struct to and from bytes through StructManager. Runtime fields of
 * Wheel such as Spin, Suspension or Fly are not part of it.
 */
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    /// <summary>
    /// Settings of one Wheel, stored as one block of the car data. The layout comes from
    /// StructManager, so changing fields changes the saved format.
    /// </summary>
    public struct WheelData
    {
        public Vector3 Position;
        public Vector3 Direction;
        public float R;

        public float Elasticity;
        public float Damping;

        public bool Steering, Drive, Frame, Effect, EffectBrake, EffectExhaustPipe;

        public WheelData(Wheel _Wheel)
        {
            Position = _Wheel.Position;
            Direction = _Wheel.Direction;
            R = _Wheel.R;

            Elasticity = _Wheel.Elasticity;
            Damping = _Wheel.Damping;

            Steering = _Wheel.Steering;
            Drive = _Wheel.Drive;
            Frame = _Wheel.Frame;
            Effect = _Wheel.Effect;
            EffectBrake = _Wheel.EffectBrake;
            EffectExhaustPipe = _Wheel.EffectExhaustPipe;
        }

        /// <summary>
        /// Overwrites only the setup fields, so the wheel's current spin, suspension and contact
        /// state stay as they were.
        /// </summary>
        public void ApplyToWheel(Wheel _Wheel)
        {
            _Wheel.Position = Position;
            _Wheel.Direction = Direction;
            _Wheel.R = R;

            _Wheel.Elasticity = Elasticity;
            _Wheel.Damping = Damping;

            _Wheel.Steering = Steering;
            _Wheel.Drive = Drive;
            _Wheel.Frame = Frame;
            _Wheel.Effect = Effect;
            _Wheel.EffectBrake = EffectBrake;
            _Wheel.EffectExhaustPipe = EffectExhaustPipe;
        }

        public byte[] Save()
        {
            return StructManager.StructToArray(this);
        }

        /// <summary>
        /// The result of StructManager is cast to WheelData; Load pairs with Save, and ApplyToWheel
        /// then puts the settings on a wheel.
        /// </summary>
        public static WheelData Load(byte[] _Data)
        {
            return (WheelData)StructManager.ArrayToStruct(_Data, typeof(WheelData));
        }
    }
}
