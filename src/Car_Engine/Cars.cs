/*
 * Keeps a fixed catalogue of cars as parallel lists indexed by car number. Each entry has body and
 * wheel model content names, an integer from Prizes, and raw bytes read from one file per car. All
 * of it is loaded when the catalogue is constructed. GetCar builds a Car from the entries at one
 * index.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Car_Engine
{
    public class Cars
    {
        public List<string> CarModels = new List<string>();
        public List<string> WheelModels = new List<string>();
        public List<Texture2D> CarsPreview = new List<Texture2D>();
        public List<int> Prizes = new List<int>();
        public List<byte[]> CarFiles = new List<byte[]>();
        public int Count = 0;
        ContentManager Content;
        
        public Cars(ContentManager _Content)
        {
            Content = _Content;

            // Each line adds one entry to three lists so their indices stay aligned. A new car
            // needs an entry at the same position in every list, CarFiles included.
            CarModels.Add("Cars\\Lancia_DI_LQ"); WheelModels.Add("Cars\\wheel2"); Prizes.Add(10000);
            CarModels.Add("Cars\\Lancia_Rally_Textured"); WheelModels.Add("Cars\\wheel2"); Prizes.Add(15000);
            CarModels.Add("Cars\\Subaru_Texured"); WheelModels.Add("Cars\\wheel2"); Prizes.Add(25000);
            CarModels.Add("Cars\\Audi_Quattro_Textured"); WheelModels.Add("Cars\\wheel2"); Prizes.Add(40000);

            CarFiles.Add(AndroidFileIO.DataHalperAndroid.ReadFile("Content/Cars/Lancia_DI.rgm"));
            CarFiles.Add(AndroidFileIO.DataHalperAndroid.ReadFile("Content/Cars/Lancia_037.rgm"));
            CarFiles.Add(AndroidFileIO.DataHalperAndroid.ReadFile("Content/Cars/Subaru.rgm"));
            CarFiles.Add(AndroidFileIO.DataHalperAndroid.ReadFile("Content/Cars/Audi_Quattro.rgm"));
            Count = CarModels.Count;
        }

        public Car GetCar(int _N)
        {
            byte[] bytes = CarFiles[_N];
            // An index outside 0..Count - 1 throws from the list indexer, and the index is also
            // handed to the Car. ContentManager returns the cached model if it was already loaded.
            return new Car(Content.Load<Model>(CarModels[_N]), Content.Load<Model>(WheelModels[_N]), bytes, _N);
        }
    }
}
