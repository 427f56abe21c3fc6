// SKELETON (compile only): issue 5 replaces this file.
using System;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    public class Wheel
    {
        public Vector3 Position, Direction;
        public float R, Elasticity, Damping;
        public bool Steering, Drive, Frame, Effect, EffectBrake, EffectExhaustPipe;

        public Vector3 PositionWorldNoSuspension, DirectionRotation, WheelSuspensionDirection, SurfaceNormal, SurfaceVelocity;
        public float Z, Suspension, SuspensionVelocity, DownForce, Spin, Angle;
        public bool Fly, Skid;

        public void SetToFly() { throw new NotImplementedException(); }
        public void LightUpdate(float _Gas, float _Brake, float _Dt) { throw new NotImplementedException(); }
        public Vector3 Update(float _Gas, float _Brake, Vector3 _WheelSpeed, Vector3 _WheelDir, float _Dt) { throw new NotImplementedException(); }
    }
}
