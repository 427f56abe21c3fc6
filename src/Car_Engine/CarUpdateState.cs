using System;
using Microsoft.Xna.Framework;

namespace Car_Engine
{
    /// <summary>
    /// Структура, описывающая кадр автомобиля
    /// </summary>
    public struct CarUpdateState
    {
        // Параметры кадра автомоблиля

        /// <summary>
        /// 0-255, 127 == 0f
        /// </summary>
        public byte Gas;

        /// <summary>
        /// 0-255, 0 == 0f
        /// </summary>
        public byte Brake;

        /// <summary>
        /// 0-255, 127 == 0f
        /// </summary>
        public byte WheelsAngle;

        /// <summary>
        /// Stores the effective state: false while traction control is disabled for the moment.
        /// </summary>
        public bool TractionControl;

        public bool ABS;

        // Параметры переходы из физики

        /// <summary>
        /// Положение машины в пространстве
        /// 
        /// 12 байт
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Вращение машины
        /// 
        /// 16 байт
        /// </summary>
        public Quaternion Rotation;

        /// <summary>
        /// Скорость машины
        /// 
        /// 12 байт
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// Угловая скорость машины
        /// 
        /// 12 байт
        /// </summary>
        public Vector3 AngleVelocity;

        // 4 байта
        public int N;


        /// <summary>
        /// Создаёт кадр автомобиля
        /// </summary>
        public CarUpdateState(CarPhysics _Car)
        {
            Gas = _Car.gas;
            WheelsAngle = _Car.wa;
            Brake = _Car.brake;
            TractionControl = _Car.TractionControl && !_Car.TractionControl_Disable;
            ABS = _Car.ABS;

            Position = _Car.Position;
            Rotation = Quaternion.CreateFromRotationMatrix(_Car.CarRotation);
            Rotation.Normalize();
            Velocity = _Car.Velocity;
            AngleVelocity = _Car.AngleVelocity;

            // N counts the physics frames this state covers. A new state covers one.
            N = 1;
        }

        /// <summary>
        /// Создаёт кадр автомобиля
        /// </summary>
        public CarUpdateState(CarPhysics _Car, int _OldN)
        {
            Gas = _Car.gas;
            WheelsAngle = _Car.wa;
            Brake = _Car.brake;
            TractionControl = _Car.TractionControl && !_Car.TractionControl_Disable;
            ABS = _Car.ABS;

            Position = _Car.Position;
            Rotation = Quaternion.CreateFromRotationMatrix(_Car.CarRotation);
            Rotation.Normalize();
            Velocity = _Car.Velocity;
            AngleVelocity = _Car.AngleVelocity;

            // Continues the run when the input has not changed.
            N = _OldN + 1;
        }

        /// <summary>
        /// Обновить кадр автомобиля. При расхождениях возвращает false.
        /// </summary>
        public bool TryUpdate(CarPhysics _Car)
        {
            // Отсутствуют проверки на вращение и позицию
            // Защита на разность контроля ввода

            if ((
                WheelsAngle != _Car.wa ||
                Gas != _Car.gas ||
                Brake != _Car.brake ||
                TractionControl != (_Car.TractionControl && !_Car.TractionControl_Disable) ||
                ABS != _Car.ABS))
                return false;

            Position = _Car.Position;
            Rotation = Quaternion.CreateFromRotationMatrix(_Car.CarRotation);
            Rotation.Normalize();
            Velocity = _Car.Velocity;
            AngleVelocity = _Car.AngleVelocity;

            return true;
        }

        public static int GetSize()
        {
            // Fixed number that is not tied to the struct layout; saving and loading use
            // Marshal.SizeOf instead.
            return 228;
        }
    }
}
