/*
 * Keeps the player's progress: money, opened maps, the best lap per map, opened cars and a
 * challenge counter. NewLapTime keeps one best-time record per map and adds a prize from the
 * TrackState whenever that record improves. Save turns each field into a byte chunk in a fixed
 * order and writes all chunks, each after its int32 length, to game.rgg in the personal folder.
 * Load splits the file back into chunks and reads them by position, so Save and Load must keep the
 * same field order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace Car_Engine
{
	public class GameState
	{
	    public int ChallengeOpen;

	    public int Money = 1000;

        public List<byte> MapOpen = new List<byte>();
        /// <summary>
        /// One record per map; a Time of 0 marks a map with no recorded lap yet.
        /// </summary>
        public List<MapTime> MapTimes = new List<MapTime>();
        public List<byte> CarOpen = new List<byte>();

        public struct MapTime
        {
            public byte Map;
            public float Time;
            public byte Place;

            public MapTime(byte _Map, float _Time, byte _Place)
            {
                Map = _Map;
                Time = _Time;
                Place = _Place;
            }
        }
        public GameState()
        {
            
            // Car 0 is always unlocked in a new state; Load replaces this list with the saved one,
            // which holds car 0 too.
            CarOpen.Add(0);
        }
        /// <summary>
        /// Looks up the record for the lap's map, adding one with time 0 if none exists. The lap
        /// replaces the record when it is faster or when the stored time is 0. Example: stored
        /// 62.5, new 60.1 gives Money += Prize(60.1, 62.5) and the record becomes 60.1; a first lap
        /// on a map calls Prize(time, 0).
        /// </summary>
        public void NewLapTime(MapTime _MapTime, TrackState _State)
        {
            int TRindex = -1;

            for (int i = 0; i < MapTimes.Count; i++)
            {
                if (MapTimes[i].Map == _MapTime.Map)
                {
                    TRindex = i;
                    break;
                }
            }

            if (TRindex < 0)
            {
                TRindex = MapTimes.Count;
                MapTimes.Add(new MapTime(_MapTime.Map, 0, 0));
            }

            // Prize is computed before the record is overwritten, so it still receives the old
            // time.
            if (_MapTime.Time < MapTimes[TRindex].Time || MapTimes[TRindex].Time == 0)
            {
                Money += _State.Prize(_MapTime.Time, MapTimes[TRindex].Time);
                MapTimes[TRindex] = _MapTime;
            }
        }
        public bool Load()
        {
			string myFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string Path = System.IO.Path.Combine(myFolder, "game.rgg");
            if (System.IO.File.Exists(Path))
            {

                // Chunk layout: 0 money, 1 opened maps, 2 record count J, 3 to 2+J the MapTime
                // structs, 3+J opened cars, 4+J ChallengeOpen. With J = 2, cars are chunk 5 and
                // ChallengeOpen is chunk 6.
                List<byte[]> data = ListArrayFromArray(System.IO.File.ReadAllBytes(Path));

                Money = BitConverter.ToInt32(data[0], 0);

                // Load adds to the map lists, so calling it twice or after edits duplicates their
                // entries.
                MapOpen.AddRange(data[1]);


                int J = BitConverter.ToInt32(data[2], 0);
                for (int i = 0; i < J; i++)
                {
                    MapTimes.Add((GameState.MapTime)StructManager.ArrayToStruct(data[3 + i], typeof(MapTime)));              
                }

                // Cleared first so the car 0 added by the constructor is not doubled by the saved
                // list.
                CarOpen.Clear();
                CarOpen.AddRange(data[3 + J]);

                ChallengeOpen = BitConverter.ToInt32(data[4 + J], 0);
                return true;
            }
            return false;
        }
        public void Save()
        {
			string myFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string Path = System.IO.Path.Combine(myFolder, "game.rgg");
            List<byte[]> data = new List<byte[]>();

            data.Add(BitConverter.GetBytes(Money));

            data.Add(MapOpen.ToArray());

            // The count goes ahead of the records so Load knows how many chunks to read as
            // MapTime.
            data.Add(BitConverter.GetBytes(MapTimes.Count));
            for (int i = 0; i < MapTimes.Count; i++)
            {
                data.Add(StructManager.StructToArray(MapTimes[i]));
            }

            data.Add(CarOpen.ToArray());

            data.Add(BitConverter.GetBytes(ChallengeOpen));

            System.IO.File.WriteAllBytes(Path, ArrayFromListArray(data));
        }

        /// <summary>
        /// Packs chunks as a 4-byte length followed by the chunk's bytes. Chunks of 4 and 2 bytes
        /// give 4+4+4+2 = 14 bytes. An empty list yields null.
        /// </summary>
        private static byte[] ArrayFromListArray(List<byte[]> _List)
        {
            int count = 0;
            for (int i = 0; i < _List.Count; i++)
            {
                count += sizeof(int);
                count += _List[i].Length;
            }

            if (count == 0)
                return null;

            byte[] data = new byte[count];

            int jCount = 0;
            for (int i = 0; i < _List.Count; i++)
            {
                IntToByteArray(data, _List[i].Length, jCount);
                jCount += sizeof(int);

                Buffer.BlockCopy(_List[i], 0, data, jCount, _List[i].Length);
                jCount += _List[i].Length;
            }

            return data;
        }
        /// <summary>
        /// Reverses ArrayFromListArray by reading a length, then that many bytes, repeating until
        /// the end of the data.
        /// </summary>
        private static List<byte[]> ListArrayFromArray(byte[] _Data)
        {
            List<byte[]> list = new List<byte[]>();

            int Count = 0;
            while (Count < _Data.Length)
            {

                int Size = BitConverter.ToInt32(_Data, Count);

                Count += sizeof(int);

                list.Add(GetArrayFromArray(_Data, Count, Size));

                Count += Size;
            }

            return list;
        }
        private static byte[] GetArrayFromArray(byte[] _B, int _Start, int _Count)
        {
            byte[] B = new byte[_Count];

            for (int i = 0; i < _Count; i++)
            {
                B[i] = _B[_Start + i];
            }
            return B;
        }
        /// <summary>
        /// Writes the four BitConverter bytes of _I into _B starting at _Start, in the machine's
        /// byte order.
        /// </summary>
        private static void IntToByteArray(byte[] _B, int _I, int _Start)
        {
            byte[] I = BitConverter.GetBytes(_I);
            for (int i = 0; i < sizeof(int); i++)
            {
                _B[_Start + i] = I[i];
            }
        }
	}
}
