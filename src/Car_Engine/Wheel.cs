using System;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    /// <summary>
    /// One element of CarPhysics: a wheel, a body contact point (Frame) or an effect point (Effect,
    /// also a Frame, that only marks where brake lights or the exhaust are drawn). Car space has X
    /// forward and Z up.
    /// </summary>
    public class Wheel
    {
        // Tyre constants shared by every car; the cars differ in their settings below and in
        // CarPhysicsData.
        // Friction coefficient: the most force the tyre gives over DownForce.
        const float Grip = 1.0f;
        // Tyre force in N per m/s of slip, along and across the wheel alike.
        const float Stiffness = 6000;
        // Wheel and drive line, kg at the rim: the inertia is WheelMass * R * R.
        const float WheelMass = 20;
        // Brake torque in N*m per unit of brake (0..1000).
        const float BrakeTorque = 3;
        const float RollingResistance = 0.015f;
        // Below this wheel speed (m/s) the engine gives the force it gives at this speed.
        const float MinDriveSpeed = 12;

        /// <summary>
        /// Contact point at full extension, car space.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Unit suspension axis, pointing down.
        /// </summary>
        public Vector3 Direction;
        /// <summary>
        /// Radius, m.
        /// </summary>
        public float R;
        /// <summary>
        /// Spring rate in N/m and damping in N per m/s of compression speed.
        /// </summary>
        public float Elasticity, Damping;
        public bool Steering, Drive, Frame, Effect, EffectBrake, EffectExhaustPipe;

        public Vector3 PositionWorldNoSuspension, DirectionRotation, WheelSuspensionDirection, SurfaceNormal;
        /// <summary>
        /// Ground height, compression (m), its speed (m/s) and the spring force (N).
        /// </summary>
        public float Z, Suspension, SuspensionVelocity, DownForce;
        /// <summary>
        /// Turning speed in rad/s and the turned angle that the wheel is drawn at.
        /// </summary>
        public float Spin, Angle;
        public bool Fly, Skid;
        /// <summary>
        /// Slip of the tyre over the ground at the contact point, m/s.
        /// </summary>
        public Vector3 SurfaceVelocity;

        public void SetToFly()
        {
            Fly = true;
            Suspension = SuspensionVelocity = DownForce = 0;
        }

        /// <summary>
        /// A wheel off the ground only turns faster from the engine and slower from the brake.
        /// </summary>
        public void LightUpdate(float _Gas, float _Brake, float _Dt)
        {
            float inertia = WheelMass * R * R;

            Spin = ApplyBrake(Spin + DriveTorque(_Gas) * _Dt / inertia, _Brake * BrakeTorque * _Dt / inertia);
            Turn(_Dt);
        }

        /// <summary>
        /// _Gas is engine power in W, _Brake 0..1000. Returns the world force at the contact point:
        /// the spring force along the suspension plus the tyre force in the ground plane.
        /// </summary>
        public Vector3 Update(float _Gas, float _Brake, Vector3 _WheelSpeed, Vector3 _WheelDir, float _Dt)
        {
            Vector3 forward = _WheelDir - SurfaceNormal * Vector3.Dot(_WheelDir, SurfaceNormal);
            forward.Normalize();
            Vector3 side = Vector3.Cross(SurfaceNormal, forward);
            float vf = Vector3.Dot(_WheelSpeed, forward);
            float vs = Vector3.Dot(_WheelSpeed, side);

            float inertia = WheelMass * R * R;
            float brake = (_Brake * BrakeTorque + DownForce * RollingResistance * R) * _Dt / inertia;

            // The tyre force Stiffness * (Spin * R - vf) is taken at the new spin, which keeps the
            // stiff tyre stable. A frame point does not turn.
            float a = Stiffness * R * _Dt / inertia;
            float spin = Frame ? 0 : ApplyBrake((Spin + DriveTorque(_Gas) * _Dt / inertia + a * vf) / (1 + a * R), brake / (1 + a * R));
            Vector2 force = new Vector2(Stiffness * (spin * R - vf), -Stiffness * vs);

            // Past its grip the tyre slides with the grip force, and the wheel turns on from that
            // force alone.
            float grip = Grip * DownForce;
            Skid = force.Length() > grip;
            if (Skid)
            {
                force *= grip / force.Length();
                if (!Frame) spin = ApplyBrake(Spin + (DriveTorque(_Gas) - force.X * R) * _Dt / inertia, brake);
            }

            Spin = spin;
            Turn(_Dt);
            SurfaceVelocity = forward * (vf - Spin * R) + side * vs;

            return WheelSuspensionDirection * DownForce + forward * force.X + side * force.Y;
        }

        /// <summary>
        /// Engine power over wheel speed; a wheel that is not driven gets none.
        /// </summary>
        private float DriveTorque(float _Gas)
        {
            return Drive ? _Gas / Math.Max(Math.Abs(Spin), MinDriveSpeed / R) : 0;
        }

        /// <summary>
        /// Slows the spin by _Brake toward 0; a brake that could stop the wheel holds it.
        /// </summary>
        private static float ApplyBrake(float _Spin, float _Brake)
        {
            return Math.Abs(_Spin) <= _Brake ? 0 : _Spin - Math.Sign(_Spin) * _Brake;
        }

        private void Turn(float _Dt)
        {
            Angle = (Angle + Spin * _Dt) % MathHelper.TwoPi;
        }
    }
}
