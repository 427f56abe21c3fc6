/*
 * Simulates a car body on a height-field track from a list of wheel elements, turning byte-encoded
 * gas, brake and steering input into forces and integrating position and rotation. UpdateCarParams
 * must run whenever Elements or their flags change, because it rebuilds the filtered lists and
 * counts that Update and UpdateMatrixs index into. Each Update first samples the ground under
 * every wheel, then sums gravity, per-wheel forces and air forces, integrates them over the step
 * time, and finally refreshes CarWorld, WheelRotation and the direction vectors that the next step
 * reads. UpdateMatrixs then builds render matrices from that state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    /// <summary>
    /// Вычисляет векторы для колёс
    /// </summary>
    public class CarPhysics
    {
        /// <summary>
        /// Every element of the car, including frames and effect elements; the typed lists below
        /// are only filtered copies of it made by UpdateCarParams.
        /// </summary>
        public List<Wheel> Elements;

        /// <summary>
        /// Assigning through this property does not rebuild the filtered lists or counts, so
        /// UpdateCarParams has to follow.
        /// </summary>
        public List<Wheel> MElements { get { return Elements; } set { Elements = value; } }

        // Параметры разбитые по типам

        public List<Wheel> Wheels = new List<Wheel>();
        /// <summary>
        /// Elements with Steering set, kept in Elements order; like the other lists it changes only
        /// when UpdateCarParams runs.
        /// </summary>
        public List<Wheel> SteeringWheels = new List<Wheel>();
        public List<Wheel> DriveWheels = new List<Wheel>();
        public List<Wheel> Effects = new List<Wheel>();
        /// <summary>
        /// Frame elements that are not also effects.
        /// </summary>
        public List<Wheel> Frames = new List<Wheel>();

        /// <summary>
        /// Counts matching the lists: WheelsCount counts every non-frame element and sizes Worlds
        /// in UpdateMatrixs, while DriveWheelsCount splits the engine power in Update.
        /// </summary>
        public int WheelsCount, SteeringWheelsCount, DriveWheelsCount, EffectsCount, FramesCount;
        /// <summary>
        /// Set by UpdateCarParams to 2 when an undriven wheel has positive local X and to 1 when
        /// one has negative X, with the last such wheel in Elements order deciding; it stays 0 when
        /// every wheel is driven.
        /// </summary>
        public int Drive;

        /// <summary>
        /// Mass, used both for gravity (M * G) and to turn the summed force into acceleration.
        /// </summary>
        public float M = 1000;

        public float MM { get { return M; } set { M = value; } }

        /// <summary>
        /// Per-axis moment of inertia; ApplyForces divides the local torque by it component by
        /// component.
        /// </summary>
        public Vector3 I = new Vector3(1000, 1000, 1000);

        public Vector3 MI { get { return I; } set { I = value; } }

        /// <summary>
        /// Length of the first step of the ground search in UpdateWheelParams; each later step
        /// halves it.
        /// </summary>
        public float H = 0.7f;
        public float G = 9.8f; // m/c2
        /// <summary>
        /// Drag coefficient: the drag force equals this times speed squared.
        /// </summary>
        public float AirResistance = 0.294f;

        public float MAirResistance { get { return AirResistance; } set { AirResistance = value; } }

        /// <summary>
        /// Multiplier that turns the forward part of drag into a force along the car's negative up
        /// axis.
        /// </summary>
        public float AirDownForce = 2;

        public float MAirDownForce { get { return AirDownForce; } set { AirDownForce = value; } }

        /// <summary>
        /// Converted to watts in Update at 735.5 per horsepower, so 500 gives 367,750 W shared
        /// among the drive wheels.
        /// </summary>
        public float EnginePower = 500; // л.с

        public float MEnginePower { get { return EnginePower; } set { EnginePower = value; } }

        /// <summary>
        /// World matrices rebuilt by UpdateMatrixs: index 0 is the body, index i + 1 is Wheels[i].
        /// </summary>
        public List<Matrix> Worlds = new List<Matrix>();

        /// <summary>
        /// Orientation only; CarWorld adds the Position translation to it.
        /// </summary>
        public Matrix CarRotation = Matrix.Identity;
        /// <summary>
        /// Steering yaw about local Z combined with CarRotation; WheelDirection is derived from it.
        /// </summary>
        public Matrix WheelRotation = Matrix.Identity;

        public Matrix CarWorld = Matrix.Identity;

        /// <summary>
        /// Body axes in world space, recomputed from CarRotation after each step: local X is
        /// forward, Y right, Z up.
        /// </summary>
        public Vector3 CarDirection = Vector3.UnitX;
        public Vector3 CarRight = Vector3.UnitY;
        public Vector3 CarUpVector = Vector3.UnitZ;

        /// <summary>
        /// Heading in radians about world Z, taken from the rotated X axis.
        /// </summary>
        public float CarRotationZ;

        /// <summary>
        /// Forward direction of the steering wheels; it stays zero until UpdateMainVectors or
        /// AfterPhysicsUpdate first runs.
        /// </summary>
        public Vector3 WheelDirection;

        public Vector3 Position;
        public Vector3 Velocity = Vector3.Zero;

        /// <summary>
        /// The setter changes only X and Y and keeps the height.
        /// </summary>
        public Vector2 Position2D { get { return new Vector2(Position.X, Position.Y); } set { Position.X = value.X; Position.Y = value.Y; } }

        public Vector3 Angless;
        /// <summary>
        /// Kept in world axes; ApplyForces rotates the local angular acceleration into world space
        /// before adding it.
        /// </summary>
        public Vector3 AngleVelocity = Vector3.Zero;

        // Ускорение всей машины
        public Vector3 Acceleration;

        // Угловое ускорение всей машины
        public Vector3 AngleAcceleration;

        // Рулевое колесо
        public float WheelsAngle
        {
            // Maps the byte back to about -0.992..1: 0 gives -127/128, 127 gives 0, 255 gives 1.
            // The result is used directly as a steering angle in radians by CreateRotationZ.
            get { return (wa - 127) / 128f; }
            set { SetWheelsAngle(value); }
        }

        /// <summary>
        /// CarUpdateState copies the wa, gas and brake bytes into replay frames and compares them
        /// to decide whether a new frame is needed.
        /// </summary>
        public byte wa;

        // Управление машиной
        // Газ
        public float Gas
        {
            // Same encoding as steering: 127 is no throttle, 255 full throttle, 0 close to full
            // reverse.
            get { return (gas - 127) / 128f; }
            set { SetGas(value); }
        }

        public byte gas;

        // Тормоз
        public float Brake
        {
            // Runs from 0 to 1 with no neutral offset.
            get { return brake / 255f; }
            set { SetBrake(value); }
        }

        public byte brake;

        // Предотвращение выключения двигателя
        public float egas, ebrack;

        /// <summary>
        /// When on and not disabled, a skidding wheel gets no engine force that step.
        /// </summary>
        public bool TractionControl = true;

        public bool TractionControl_Disable = false;

        /// <summary>
        /// When on, a skidding wheel gets no brake force that step.
        /// </summary>
        public bool ABS = true;

        private void SetGas(float _Gas)
        {
            // Out-of-range input only clamps the byte and leaves brake alone, unlike the in-range
            // path below.
            if (_Gas > 1) { gas = 255; return; }
            if (_Gas < -1) { gas = 0; return; }

            // 0.5 gives 127 + 64 = 191, and -1 gives 0. Setting gas in range always releases the
            // brake.
            gas = (byte)Math.Max(0, 127 + (_Gas * 128));
            brake = 0;
        }

        private void SetBrake(float _Brake)
        {
            if (_Brake < 0) { brake = 0; return; }

            if (_Brake > 1) { brake = 255; return; }

            // The cast truncates, so 0.5 gives 127.5 and is stored as 127.
            brake = (byte)(_Brake * 255);
        }

        private void SetWheelsAngle(float _Angle)
        {
            // The cast below truncates, so without this nudge a tiny negative such as -0.0005
            // would become 126 and read back as -1/128; with it the byte stays 127 and reads back
            // as 0.
            _Angle += 0.001f;

            // Because the nudge comes first, any input above 0.999 already clamps to 255.
            if (_Angle > 1) { wa = 255; return; }
            if (_Angle < -1) { wa = 0; return; }

            wa = (byte)(127 + (_Angle * 128));
        }

        public long LastUpdateTime = 0;

        public long EngineShotLastTime = 0;

        /// <summary>
        /// DateTime ticks are 100 ns, so dividing by 1,000,000 makes the value grow by 10 per
        /// second: half a second after EngineShot it reads 5.
        /// </summary>
        public float EngineShotPower { get { return ((DateTime.Now.Ticks - EngineShotLastTime) / 1000000f); } }

        public void EngineShot() { EngineShotLastTime = DateTime.Now.Ticks; }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy of it, then builds the counts and
        /// filtered lists from it.
        /// </summary>
        public CarPhysics(List<Wheel> _Weels)
        {
            Elements = _Weels;
            UpdateCarParams();
        }

        /// <summary>
        /// Stops all linear and angular motion and all wheel spin. Setting Gas to 0 stores gas 127
        /// and clears the brake, and setting WheelsAngle to 0 stores wa 127.
        /// </summary>
        public void VelocityZero()
        {
            Velocity = Vector3.Zero;
            AngleVelocity = Vector3.Zero;

            for (int i = 0; i < Elements.Count; i++)
            {
                Elements[i].Spin = 0;
                Elements[i].Angle = 0;
            }

            Gas = 0;
            WheelsAngle = 0;
        }

        public void UpdateCarParams()
        {
            WheelsCount = SteeringWheelsCount = DriveWheelsCount = Drive = EffectsCount = FramesCount = 0;

            // Подсчитываем количество колёс
            for (int i = 0; i < Elements.Count; i++)
            {
                if (!Elements[i].Frame) WheelsCount++;
                if (Elements[i].Steering) SteeringWheelsCount++;
                if (Elements[i].Drive) DriveWheelsCount++;
                if (Elements[i].Effect) EffectsCount++;
                if (Elements[i].Frame && !Elements[i].Effect) FramesCount++;

                if (!Elements[i].Frame)
                    if (Elements[i].Position.X > 0 && !Elements[i].Drive) Drive = 2;

                if (!Elements[i].Frame)
                    if (Elements[i].Position.X < 0 && !Elements[i].Drive) Drive = 1;
            }

            // Обновляем ссылочные массивы при малейшем изменении конфигурации
            Wheels = new List<Wheel>();
            // Each list is replaced rather than cleared, so a list taken before this call keeps
            // its old members; every list keeps Elements order, which UpdateMatrixs relies on to
            // pair Wheels[i] with Worlds[i + 1].
            for (int i = 0; i < Elements.Count; i++) if (!Elements[i].Frame) Wheels.Add(Elements[i]);

            SteeringWheels = new List<Wheel>();
            for (int i = 0; i < Elements.Count; i++) if (Elements[i].Steering) SteeringWheels.Add(Elements[i]);

            DriveWheels = new List<Wheel>();
            for (int i = 0; i < Elements.Count; i++) if (Elements[i].Drive) DriveWheels.Add(Elements[i]);

            Effects = new List<Wheel>();
            for (int i = 0; i < Elements.Count; i++) if (Elements[i].Effect) Effects.Add(Elements[i]);

            Frames = new List<Wheel>();
            for (int i = 0; i < Elements.Count; i++) if (Elements[i].Frame && !Elements[i].Effect) Frames.Add(Elements[i]);
        }

        /// <summary>
        /// For each non-effect element, finds where its suspension axis meets the track and turns
        /// the penetration into a spring-damper force. An element is marked as flying if its rest
        /// point is above the ground, if its axis faces the same way as the track normal, or if its
        /// force comes out non-positive.
        /// </summary>
        private void UpdateWheelParams(Track _Track, float _Dt)
        {
            // CarWorld has to match the current Position and CarRotation before the wheel rest
            // points are transformed.
            CarWorld = CarRotation * Matrix.CreateTranslation(Position);

            // Обновляем параметры колёс
            for (int i = 0; i < Elements.Count; i++)
            {

                if (!Elements[i].Effect)
                {
                    Vector3 WheelRestPosition, PositionOnGround, SurfaceNormal;

                    // Колесо на поверхности земли

                    // Положение колеса без учёта подвески
                    Vector3.Transform(ref Elements[i].Position, ref CarWorld, out Elements[i].PositionWorldNoSuspension);

                    // Both start at the rest point in world space; WheelRestPosition stays there
                    // while the search moves PositionOnGround.
                    PositionOnGround = WheelRestPosition = Elements[i].PositionWorldNoSuspension;

                    // Расчитываем высоту от поверхности
                    float Gheigh = _Track.GetHeigh(new Vector2(PositionOnGround.X, PositionOnGround.Y));

                    // Колесо не коснулось земли

                    if (PositionOnGround.Z > Gheigh)
                    {
                        // A rest point above the ground means no contact, so the search is
                        // skipped.
                        Elements[i].SetToFly(); continue;
                    }

                    // Повернём радиус подвески
                    Vector3.Transform(ref Elements[i].Direction, ref CarRotation, out Elements[i].DirectionRotation);

                    // Despite its name, this local holds the suspension axis in world space, not
                    // the track normal.
                    SurfaceNormal = Elements[i].DirectionRotation;

                    Elements[i].WheelSuspensionDirection = -SurfaceNormal;

                    // Условие точности

                    int Iterrations = 1000;

                    int Direct = -1;

                    // d runs 1, 2, 4 … 512, giving ten steps of H, H/2 … H/512 (0.7 down to about
                    // 0.0014). The first step always goes against the axis; each later step goes
                    // along it when the point is above the ground and against it otherwise, so the
                    // point closes in on the crossing.
                    for (int d = 1; d < Iterrations; d *= 2)
                    {
                        // Шаг модели
                        float S = H / d;

                        // Бинарный поиск координат на земле
                        PositionOnGround += Direct * SurfaceNormal * S;

                        // Расчитываем высоту от поверхности
                        Gheigh = _Track.GetHeigh(new Vector2(PositionOnGround.X, PositionOnGround.Y));

                        if (PositionOnGround.Z > Gheigh) Direct = 1;
                        else Direct = -1;
                    }

                    // The contact point takes the height sampled at the final search position.
                    Vector3 GroundPosition = new Vector3(PositionOnGround.X, PositionOnGround.Y, Gheigh);

                    // Определяем нормаль
                    Elements[i].SurfaceNormal = _Track.GetNormal(new Vector2(PositionOnGround.X, PositionOnGround.Y));

                    // Неуравновешенное состояние
                    if (Vector3.Dot(Elements[i].SurfaceNormal, SurfaceNormal) > 0)
                    {
                        // A positive dot product means the track normal and the suspension axis
                        // lie in the same half-space, and the wheel is then treated as flying.
                        Elements[i].SetToFly(); continue;
                    }

                    // Колесо коснулось земли

                    Elements[i].Z = Gheigh;

                    float OldSuspension = Elements[i].Suspension;

                    // Compression is the rest point's offset from the contact point, measured
                    // along the suspension axis.
                    Elements[i].Suspension = Vector3.Dot(WheelRestPosition - GroundPosition, SurfaceNormal);

                    // When the previous compression is exactly 0, no new rate is computed on this
                    // step and SuspensionVelocity keeps its current value.
                    if (OldSuspension != 0) Elements[i].SuspensionVelocity = (Elements[i].Suspension - OldSuspension) / _Dt;

                    // Spring term, e.g. compression 0.05 with Elasticity 20000 gives 1000, and the
                    // damping term is then added to it.
                    Elements[i].DownForce = Elements[i].Suspension * Elements[i].Elasticity;

                    Elements[i].DownForce += Elements[i].SuspensionVelocity * Elements[i].Damping;

                    // Only a positive total keeps contact, so a rebounding suspension whose
                    // damping outweighs the spring counts as airborne.
                    if (Elements[i].DownForce > 0)
                    {
                        Elements[i].Fly = false;
                    }
                    else
                        Elements[i].SetToFly();
                }
            }
        }

        /// <summary>
        /// Performs one physics step of length _Dt: it probes the wheels against the track, adds
        /// each non-effect element's force and the air forces, integrates the total, and refreshes
        /// the derived matrices and vectors for the next step.
        /// </summary>
        public void Update(Track _Track, float _Dt)
        {
            int DriveWheelsCount = this.DriveWheelsCount;
            
            // Gravity acts along world -Z.
            Vector3 TranslationForce = new Vector3(0, 0, -M * G);
            Vector3 RotationForce = Vector3.Zero;

            // Переводим в локальные настройки машины
            Matrix CarRotationInverted = Matrix.Invert(CarRotation);

            // Скорость в мс.
            float CarSpeedms = Velocity.Length();

            // Обновляем высоту колёс машины

            UpdateWheelParams(_Track, _Dt);

            // Обновляем физику колёс
            for (int i = 0; i < Elements.Count; i++)
            {
                if (!Elements[i].Effect)
                {
                    // Each wheel's share of the engine power in watts: with 500 hp, two drive
                    // wheels and full gas it is 500 * 735.5 / 2 = 183,875. It is passed to every
                    // element, driven or not.
                    float gasIn = ((Gas * EnginePower * 735.5f) / DriveWheelsCount);
                    // A brake of 1 gives 1000.
                    float brakeIn = Brake * 1000;

                    // Тракшен контроль
                    if (Elements[i].Skid && TractionControl && !TractionControl_Disable) gasIn = 0;
                    // Zeroes only the brake for that step, independent of TractionControl.
                    if (Elements[i].Skid && ABS) brakeIn = 0;

                    if (Elements[i].Drive)
                    {
                        // The target reduces to Gas itself; egas closes 0.01/(1 + speed) of the
                        // gap per drive wheel per step, which is 1% at rest and 0.1% at 9 m/s.
                        egas = MathHelper.Lerp(egas, gasIn / (EnginePower * 735.5f) * DriveWheelsCount, 0.01f / (1 + CarSpeedms));

                        // Above 20 m/s, a value beyond ±0.95 is halved.
                        if (Math.Abs(egas) > 0.95f && CarSpeedms > 20) egas *= 0.5f;
                    }

                    if (Elements[i].Fly)
                    {
                        // Airborne wheels still get the input but add no force to the body.
                        Elements[i].LightUpdate(gasIn, brakeIn, _Dt);
                    }
                    else
                    {
                        // Рассчитываем позицию колеса
                        Vector3 WheelOrg = Vector3.Transform(Elements[i].Position, CarRotation);

                        // Расчитываем центробежный импульс колеса
                        Vector3 CarCenterSpeed = Vector3.Cross(AngleVelocity, WheelOrg);

                        // Собираем полную скорость колеса
                        Vector3 WheelSpeed = Velocity + CarCenterSpeed;

                        // Steering elements use the steered direction from the end of the previous
                        // step and the others use the body's forward axis; the wheel speed above
                        // is the body velocity plus AngleVelocity crossed with the rotated wheel
                        // offset.
                        Vector3 WheelDir = Elements[i].Steering ? WheelDirection : CarDirection;

                        // Расчитываем вектор тяги колеса
                        Vector3 WheelOutForce = Elements[i].Update(gasIn, brakeIn, WheelSpeed, WheelDir, _Dt);

                        // Собираем полный вектор силы машины
                        // Применяется сразу к колесу
                        TranslationForce += WheelOutForce;
                        // Трансформируем в локальные координаты
                        WheelOutForce = Vector3.Transform(WheelOutForce, CarRotationInverted);
                        // Расчитываем крутящую позицию колеса и одновременно
                        // Собираем импульс сил вращения в локальных координатах
                        RotationForce += Vector3.Cross((Elements[i].Position - (Elements[i].Direction * Elements[i].Suspension)), WheelOutForce);
                    }
                }
            }

            // Air forces change only the linear total; the wheel forces above were also turned
            // into torque in car axes, with the lever arm ending at the compressed point Position
            // - Direction * Suspension.
            TranslationForce += CalcAirForces();

            ApplyForces(TranslationForce, RotationForce, _Dt);

            // The matrices come first because UpdateMainVectors reads WheelRotation.
            UpdateMainMatrixs();
            UpdateMainVectors();
        }

        /// <summary>
        /// Drag opposes the velocity with a size of AirResistance times speed squared: at 10 m/s
        /// straight ahead with 0.294 that is 29.4 N, which gives 29.4 * 2 = 58.8 N along
        /// -CarUpVector. Moving backwards makes the forward part negative, so no downforce is
        /// added.
        /// </summary>
        private Vector3 CalcAirForces()
        {
            Vector3 Nomalized = Velocity;

            Nomalized.Normalize();

            Vector3 AirForce = Vector3.Zero;
            Vector3 DownForce = Vector3.Zero;

            // The normalized vector is only used when the speed is non-zero.
            if (Velocity.Length() != 0)
            {
                AirForce -= Nomalized * AirResistance * Velocity.LengthSquared();

                float AditionalSpeed = Vector3.Dot(CarDirection, -AirForce);

                if (AditionalSpeed > 0) DownForce = (-AditionalSpeed * CarUpVector * AirDownForce);
            }

            return AirForce + DownForce;
        }

        /// <summary>
        /// Uses semi-implicit Euler: the velocity is updated first, and the new velocity then moves
        /// the position.
        /// </summary>
        private void ApplyForces(Vector3 _TranslationForce, Vector3 _RotationForce, float _Dt)
        {
            // Расчитываем ускорения
            Acceleration = _TranslationForce / M;
            // Vector3 division works per component, so each local torque axis is scaled by its own
            // inertia before being rotated into world axes.
            AngleAcceleration = _RotationForce / I;
            AngleAcceleration = Vector3.Transform(AngleAcceleration, CarRotation);

            // Расчитываем скорости
            Velocity += Acceleration * _Dt;
            AngleVelocity += AngleAcceleration * _Dt;

            // Меняем координаты машины
            Position += Velocity * _Dt;

            // Меняем угловые координаты
            // Переводим угловые координаты в вектор и матрицу
            Vector3 DeltaRotations = AngleVelocity * _Dt;

            // Вычисляем поворот машины
            float LengthRotations = DeltaRotations.Length();
            // A zero rotation is skipped because its axis cannot be normalized. Otherwise the step
            // becomes an axis-angle rotation multiplied on the right, which applies it in world
            // axes to match the world-space AngleVelocity.
            if (LengthRotations != 0)
            {
                DeltaRotations /= LengthRotations;
                // Обновляем матрицу моделирования
                CarRotation = CarRotation * Matrix.CreateFromAxisAngle(DeltaRotations, LengthRotations);
            }
        }

        private void UpdateMainMatrixs()
        {
            CarWorld = CarRotation * Matrix.CreateTranslation(Position);

            // The steering yaw is applied in car axes before the body rotation.
            WheelRotation = Matrix.CreateRotationZ(WheelsAngle) * CarRotation;
        }

        private void UpdateMainVectors()
        {
            CarDirection = Vector3.Transform(new Vector3(1, 0, 0), CarRotation);
            CarUpVector = Vector3.Transform(new Vector3(0, 0, 1), CarRotation);
            CarRight = Vector3.Transform(new Vector3(0, 1, 0), CarRotation);

            WheelDirection = Vector3.Transform(new Vector3(1, 0, 0), WheelRotation);

            // Matrix.Right is the rotated X axis, so this is the heading of CarDirection.
            CarRotationZ = (float)Math.Atan2(CarRotation.Right.Y, CarRotation.Right.X);
        }

        /// <summary>
        /// Recomputes CarRotationZ, WheelRotation, CarWorld and the direction vectors in one call,
        /// as Update does at its end; the local CarRight hides the field, hence this.CarRight.
        /// </summary>
        public void AfterPhysicsUpdate()
        {
            Vector3 CarRight = this.CarRotation.Right;
            CarRotationZ = (float)Math.Atan2(CarRight.Y, CarRight.X);

            WheelRotation = Matrix.CreateRotationZ(WheelsAngle) * CarRotation;
            CarWorld = CarRotation * Matrix.CreateTranslation(Position);

            CarDirection = Vector3.Transform(new Vector3(1, 0, 0), CarRotation);
            CarUpVector = Vector3.Transform(new Vector3(0, 0, 1), CarRotation);
            this.CarRight = Vector3.Transform(new Vector3(0, 1, 0), CarRotation);

            WheelDirection = Vector3.Transform(new Vector3(1, 0, 0), WheelRotation);
        }

        /// <summary>
        /// Relies on Wheels and WheelsCount from UpdateCarParams; Worlds is resized to WheelsCount
        /// + 1 by adding or removing entries at the end.
        /// </summary>
        public void UpdateMatrixs()
        {
            while (Worlds.Count < WheelsCount + 1) Worlds.Add(new Matrix());
            while (Worlds.Count > WheelsCount + 1) Worlds.RemoveAt(Worlds.Count - 1);

            Worlds[0] = CarWorld;

            for (int i = 0; i < WheelsCount; i++)
            {
                Matrix WheelWorld;

                // Wheels on the negative Y side are turned half a turn about Z before the roll by
                // Angle about Y, so the same model faces the other way.
                if (Wheels[i].Position.Y < 0)
                {
                    WheelWorld = Matrix.CreateRotationZ(MathHelper.Pi) * Matrix.CreateRotationY(Wheels[i].Angle);
                }
                else
                {
                    WheelWorld = Matrix.CreateRotationY(Wheels[i].Angle);
                }

                // Next come the scale, the steering yaw and a translation that moves the centre
                // Suspension + R along -Direction from the mount position; CarWorld then places
                // the result in the world.
                WheelWorld *= Matrix.CreateScale(Wheels[i].R);

                if (Wheels[i].Steering) WheelWorld *= Matrix.CreateRotationZ(WheelsAngle);

                WheelWorld *= Matrix.CreateTranslation(Wheels[i].Position - (Wheels[i].Direction * (Wheels[i].Suspension + Wheels[i].R)));

                WheelWorld *= CarWorld;

                Worlds[i + 1] = WheelWorld;
            }
        }
        
        public Vector2 GetWheelPosition2D(int _I)
        {
            Vector3 LCarPos = GetWheelPosition3D(_I);

            return new Vector2(LCarPos.X, LCarPos.Y);
        }
        /// <summary>
        /// Mount point after suspension compression, in world space.
        /// </summary>
        public Vector3 GetWheelPosition3D(int _I)
        {
            return Vector3.Transform((Elements[_I].Position - (Elements[_I].Direction * Elements[_I].Suspension)), CarWorld);
        }

        /// <summary>
        /// Uncompressed mount point in world space; no suspension offset is applied.
        /// </summary>
        public Vector3 GetWheelPosition3DSuspension(int _I)
        {
            return Vector3.Transform(Elements[_I].Position, CarWorld);
        }

        /// <summary>
        /// Heading of the body in radians, plus the steering angle for steering elements.
        /// </summary>
        public float GetWheelAngle(int _I)
        {
            float CarAngle = (float)Math.Atan2(CarDirection.Y, CarDirection.X);

            return CarAngle + (!Elements[_I].Steering ? 0 : WheelsAngle);
        }
    }
}
