using Microsoft.Xna.Framework;
using Data_Helper;

namespace Car_Engine
{
    /// <summary>
    /// Матрицы автомобиля
    /// </summary>
    public struct CarRenderData
    {
        /// <summary>
        /// База колеса
        /// </summary>
        public Matrix WheelBaseMatrix;

        /// <summary>
        /// База автомобиля
        /// </summary>
        public Matrix CarBaseMatrix;

        /// <summary>
        /// Создать с помощью другого рендера автомобиля.
        /// </summary>
        /// <param name="_Render"></param>
        public CarRenderData(CarRender _Render)
        {
            // Copies only the two base matrices.
            WheelBaseMatrix = _Render.WheelBaseMatrix;
            CarBaseMatrix = _Render.CarBaseMatrix;
        }

        /// <summary>
        /// Задать другому автомобилю матрицы.
        /// </summary>
        /// <param name="_Render"></param>
        public void ApplyToCarRender(CarRender _Render)
        {
            _Render.WheelBaseMatrix = WheelBaseMatrix;
            _Render.CarBaseMatrix = CarBaseMatrix;
        }


        public byte[] Save()
        {
            // Raw struct bytes, read back by Load.
            return StructManager.StructToArray(this);
        }

        public static CarRenderData Load(byte[] _Data)
        {
            return (CarRenderData)StructManager.ArrayToStruct(_Data, typeof(CarRenderData));
        }
    }
}
