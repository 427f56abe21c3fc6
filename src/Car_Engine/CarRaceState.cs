/*
 * Records a replay of one car while tracking checkpoint and lap progress, and converts that replay
 * to and from bytes. Update is called once per step with the car's positions before and after the
 * step: it advances RaceTime, adds or extends a frame in CarStates, and tests the movement against
 * the current checkpoint, raising CheckpointEvent and LapEvent. CarStates is borrowed from
 * ReplaysPool on first use and handed back by FreeReplay or the finalizer. SaveRace writes a
 * header of version, name and time followed by the raw frames, and Load reads that layout back
 * into the pooled array.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Data_Helper;

namespace Car_Engine
{
    /// <summary>
    /// Обрабатывает события заезда
    /// </summary>
    public class CarRaceState
    {
        /// <summary>
        /// Ник игрока
        /// </summary>
        public string PlayerName = "Player123hhh";

        /// <summary>
        /// Круги
        /// </summary>
        public int Lap;

        /// <summary>
        /// Без кругов
        /// </summary>
        public bool NoLaps;
        
        /// <summary>
        /// Direction of travel through Track.Checkpoints: forward raises the index after each
        /// crossing, otherwise it falls.
        /// </summary>
        public bool TrackForward = true;

        /// <summary>
        /// Текущий чекпоинт
        /// </summary>
        public int Checkpoint;

        /// <summary>
        /// Список времён предыдущих чекпоинтов
        /// </summary>
        public List<float> CheckpointsTimes = new List<float>();

        /// <summary>
        /// Вся продолжительность гонки
        /// </summary>
        public float RaceTime;

        /// <summary>
        /// Pooled frame buffer; only the first ReplayStateCount entries hold frames.
        /// </summary>
        public CarUpdateState[] CarStates;

        /// <summary>
        /// Playback index read by the two getters; -1 when the buffer is released.
        /// </summary>
        public int ReplayState = -1;

        /// <summary>
        /// Number of recorded frames, reset to -1 when CarStates goes back to the pool.
        /// </summary>
        public int ReplayStateCount = -1;

        /// <summary>
        /// Load rejects data whose version string differs from this one.
        /// </summary>
        string ReplayVersion = "1.2";

        public override string ToString()
        {
            return "Lap: " + Lap + " Checkpoint: " + Checkpoint + " Time: " + RaceTime;
        }

        /// <summary>
        /// Expects CarStates and at least one recorded frame. Each frame is marshalled into one
        /// reused unmanaged buffer, copied out and packed end to end, so frame i starts at i times
        /// the marshalled size.
        /// </summary>
        public byte[] SaveRace()
        {
            CarUpdateState[] LReplayStates = CarStates;

            int LReplayStateSize = System.Runtime.InteropServices.Marshal.SizeOf(LReplayStates[0]);

            int Size = LReplayStateSize * ReplayStateCount;

            byte[] LRawData = new byte[Size];

            // Создаём блоки Generic
            int Length = System.Runtime.InteropServices.Marshal.SizeOf(LReplayStates[0]);
            byte[] Buffer = new byte[Length];
            IntPtr Ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(Length);

            // Упаковываем кадры сохранения
            for (int i = 0; i < ReplayStateCount; i++)
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr(LReplayStates[i], Ptr, true);
                System.Runtime.InteropServices.Marshal.Copy(Ptr, Buffer, 0, Length);

                // Копируем структуру в массив
                System.Buffer.BlockCopy(Buffer, 0, LRawData, (i * Length), Length);
            }

            // Чистим память
            System.Runtime.InteropServices.Marshal.FreeHGlobal(Ptr);

            // Заголовок
            List<byte[]> LReturnData = new List<byte[]>();

            LReturnData.Add(DataHalper.StringToBytes(ReplayVersion));

            LReturnData.Add(DataHalper.StringToBytes(PlayerName));

            LReturnData.Add(BitConverter.GetBytes(RaceTime));
            // Запись кадров

            LReturnData.Add(LRawData);

            // Blocks in order: version, player name, RaceTime as 4 bytes, then the frame data.
            return DataHalper.ArrayFromListArray(LReturnData);
        }

        /// <summary>
        /// Walks the layout written by SaveRace and reads a 4-byte length before each block. A
        /// failed length check or a version mismatch returns early and leaves any fields already
        /// read changed; PlayerName is cleared before its length is checked.
        /// </summary>
        public void Load(byte[] _Data)
        {
            string LVersion = "";
            int Start = 0;

            // Версия
            int l = BitConverter.ToInt32(_Data, Start);
            Start += 4; // Пропускаем длину

            // The length must be positive and leave bytes after the string, so it has to be
            // strictly less than what remains.
            if (l <= 0 || l >= _Data.Length - Start) return;
            
            LVersion = DataHalper.BytesToString(_Data, Start, l);
            Start += l;

            if (LVersion != ReplayVersion) return;

            // Имя
            PlayerName = "";

            l = BitConverter.ToInt32(_Data, Start);
            Start += 4; // Пропускаем длину

            if (l <= 0 || l >= _Data.Length - Start) return;

            PlayerName = DataHalper.BytesToString(_Data, Start, l);
            Start += l;

            // Длина записи

            Start += 4;
            // The 4 bytes before RaceTime are skipped as that block's length.
            RaceTime = BitConverter.ToSingle(_Data, Start);
            Start += 4;

            // Запись
            l = BitConverter.ToInt32(_Data, Start);
            Start += 4; // Пропускаем длину
           
            // The data may end exactly where the frames end, so equality is allowed here.
            if (l <= 0 || l > _Data.Length - Start) return;

            // Читаем в класс
            if (CarStates == null)
            {
                CarStates = ReplaysPool.GetReplay();
            }

            int Size = System.Runtime.InteropServices.Marshal.SizeOf(default(CarUpdateState));

            // Trailing partial bytes are ignored and the count is capped at the pool array's
            // length: 1000 bytes of 64-byte frames give 15 frames.
            ReplayStateCount = Math.Min(l / Size, CarStates.Length);

            for (int i = 0; i < ReplayStateCount; i++)
            {
                CarStates[i] = (CarUpdateState)ArrayToStruct(_Data, ((i * Size) + Start), Size, typeof(CarUpdateState));
            }
        }

        /// <summary>
        /// Copies _Count bytes through unmanaged memory and unmarshals them as _Type; the caller
        /// supplies the marshalled size.
        /// </summary>
        static object ArrayToStruct(byte[] _Data, int _Start, int _Count, System.Type _Type)
        {
            object result = new object();
            int size;
            size = _Count;
            IntPtr memPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);

            System.Runtime.InteropServices.Marshal.Copy(_Data, _Start, memPtr, size);
            result = System.Runtime.InteropServices.Marshal.PtrToStructure(memPtr, _Type);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(memPtr);
            return result;
        }


        /// <summary>
        /// Hands the pooled array back if it is still held.
        /// </summary>
        ~CarRaceState()
        {
            FreeReplay();
        }

        public void FreeReplay()
        {
            if (CarStates != null)
            {
                ReplaysPool.FreeReplay(CarStates); CarStates = null;
                ReplayState = ReplayStateCount = -1;
            }
        }

        // Функция передачи данных для воспроизведения
        public CarUpdateState GetCurrentReplayState()
        {
            // ReplayState must lie in 0..ReplayStateCount-1, and the previous-frame getter needs
            // it to be at least 1.
            return CarStates[ReplayState];
        }
        
        // Функция передачи данных для воспроизведения
        public CarUpdateState GetPreviousReplayState()
        {
            return CarStates[ReplayState - 1];
        }

        public delegate void RaceEvent();

        public event RaceEvent CheckpointEvent;
        public event RaceEvent LapEvent;

        /// <summary>
        /// _CarOldPos and _CarNewPos are the car's positions before and after this step, and only
        /// their X and Y take part in the checkpoint test.
        /// </summary>
        public void Update(Car_Engine.Car _Car, Microsoft.Xna.Framework.Vector3 _CarOldPos, Microsoft.Xna.Framework.Vector3 _CarNewPos, Track _Track, float _Dt)
        {
            // Добавляем шаг в таймер
            RaceTime += _Dt;

            if (CarStates == null)
            {
                CarStates = ReplaysPool.GetReplay();
            }

            if (ReplayStateCount <= 0)
            {
                CarStates[0] = new CarUpdateState(_Car.Physics);
                ReplayStateCount = 1;
            }
            else
            {
                // Обновляем кадр повтора
                if (!CarStates[ReplayStateCount - 1].TryUpdate(_Car.Physics))
                {
                    // Записываем кадр если они отличий
                    if (ReplayStateCount < CarStates.Length)
                    {
                        // A change in input starts a new frame with N = 1; once every pooled slot
                        // is used, such changes are not recorded.
                        CarStates[ReplayStateCount] = new CarUpdateState(_Car.Physics);
                        ReplayStateCount++;
                    }
                }
                else
                {
                    // Unchanged input overwrites the last frame with the current physics and adds
                    // 1 to its N, so N counts the steps that frame covers.
                    CarStates[ReplayStateCount - 1] = new CarUpdateState(_Car.Physics, CarStates[ReplayStateCount - 1].N);
                }
            }

            // Определяем пересечения с чекпоинтами
            if (_Track.Checkpoints.Count != 0)
            {
                // Only the checkpoint at the current index is tested, against the segment the car
                // moved this step.
                if (_Track.Checkpoints[Checkpoint].Collision(new Microsoft.Xna.Framework.Vector2(_CarOldPos.X, _CarOldPos.Y), new Microsoft.Xna.Framework.Vector2(_CarNewPos.X, _CarNewPos.Y)))
                {
                    if (TrackForward) Checkpoint++;
                    else Checkpoint--;

                    // Every crossing is timed, whether laps are counted or not.
                    CheckpointsTimes.Add(RaceTime);

                    if (TrackForward && !NoLaps)
                    {
                        // Если чекпоинтов больше чем размер массива 

                        if (Checkpoint == _Track.Checkpoints.Count)
                        {
                            Checkpoint = 0; 
                        }

                        if (CheckpointEvent != null) CheckpointEvent();

                        // Стартовый проезд
                        if (Checkpoint == 1)
                        {
                            // Вычисляем количество кругов
                            Lap++;
                            // The lap counts when the index becomes 1, i.e. on crossing checkpoint
                            // 0; with three checkpoints the order 0, 1, 2, 0 counts laps at the
                            // first and fourth crossings.
                            if (LapEvent != null) LapEvent();
                        }
                    }

                    if (!TrackForward && !NoLaps)
                    {
                        // Если чекпоинтов больше чем размер массива 
                        if (Checkpoint == -1) Checkpoint = _Track.Checkpoints.Count - 1;
                        
                        if (CheckpointEvent != null) CheckpointEvent();

                        // Стартовый проезд
                        if (Checkpoint == _Track.Checkpoints.Count - 1)
                        {
                            // Вычисляем количество кругов
                            Lap++;
                            // In reverse the index falls, so crossing checkpoint 0 moves it to the
                            // last index, and the lap is counted there.
                            if (LapEvent != null) LapEvent();
                        }
                    }

                    // Without laps, the checkpoint event fires only once every checkpoint is passed:
                    // forward when the index runs past the end, in reverse (0, then the last one
                    // down to 1) when it comes back to 0.
                    if (NoLaps)
                    {
                        // Если чекпоинтов больше чем размер массива 
                        if (Checkpoint == -1) Checkpoint = _Track.Checkpoints.Count - 1;

                        if (Checkpoint == (TrackForward ? _Track.Checkpoints.Count : 0))
                        {
                            // Resetting to 0 starts the sequence again for the next pass.
                            Checkpoint = 0; Lap++;
                            if (CheckpointEvent != null) CheckpointEvent();
                            if (LapEvent != null) LapEvent();
                        }
                    }
                }
            }
        }
    }
}
