/*
 * Holds the user's game settings with their default values. Save copies each setting into the
 * OptionsData struct and writes its bytes from StructManager to a file named after OptionsVersion
 * in the personal folder. Load reads that file into the struct and copies each field back. When no
 * such file exists, the defaults stay.
 */
using System;
using System.IO;


namespace Car_Engine
{
    public class Options
    {

        //Game
        public int TrackQualityLavel = 2;
        public bool DrawWheelsTrace = false;
        public bool MapObjects = true;
        public bool Particals = true;
        public bool Reflections = true;
        public bool ReflectionsTrack = true;
        public bool ReflectionsCars = true;
        public bool ReflectionsBigScreen = true;
        public bool MapTexturing = true;
        public bool TractionControl = false;
        public bool Accelerometer = true;
        public float WheelOrder = 1.5f;
        public float WheelMultipler = 1.0f;
        public int ContolMetod = 6;
        public bool DrawMiniMap = true;
        public bool DrawCarInfo = true;
        public bool DrawCarControls = true;
        public bool DrawMenuButtons = true;

        
        /// <summary>
        /// Part of the file name, so a file saved under another version string is not found and
        /// Load returns false.
        /// </summary>
        string OptionsVersion = "1.1";

        /// <summary>
        /// Its byte layout is the file format on disk. Adding, removing or reordering fields
        /// changes how files already saved under the same version name are read.
        /// </summary>
        struct OptionsData
		{
			public int TrackQualityLavel;
        	public bool DrawWheelsTrace ;
       		public bool MapObjects ;
        	public bool Particals ;
        	public bool Reflections ;
        	public bool ReflectionsTrack;
        	public bool ReflectionsCars;
        	public bool ReflectionsBigScreen;
       		public bool MapTexturing ;
        	public bool TractionControl ;
        	public bool Accelerometer ;
        	public float WheelOrder;
        	public float WheelMultipler ;
	        public bool DrawMiniMap ;
	        public bool DrawCarInfo ;
	        public bool DrawCarControls ;
	        public bool DrawMenuButtons ;
	        public int ContolMetod ;
		}

        /// <summary>
        /// Returns false and leaves all fields unchanged when the file is absent. Otherwise the
        /// whole file is handed to ArrayToStruct as one OptionsData.
        /// </summary>
        public bool Load()
        {
			string myFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string Path = System.IO.Path.Combine(myFolder, "options" + OptionsVersion + ".rgo");
            if (System.IO.File.Exists(Path))
            {
                OptionsData Data = (OptionsData)StructManager.ArrayToStruct(System.IO.File.ReadAllBytes(Path), typeof(OptionsData));

				TrackQualityLavel = Data.TrackQualityLavel;
		        DrawWheelsTrace = Data.DrawWheelsTrace;
		        MapObjects = Data.MapObjects;
		        Particals = Data.Particals;
		        Reflections = Data.Reflections;
		        ReflectionsCars = Data.ReflectionsCars;
		        ReflectionsTrack = Data.ReflectionsTrack;
		        ReflectionsBigScreen = Data.ReflectionsBigScreen;
		        MapTexturing = Data.MapTexturing;
		        TractionControl = Data.TractionControl;
		        Accelerometer = Data.Accelerometer;
		        WheelOrder = Data.WheelOrder;
		        WheelMultipler = Data.WheelMultipler;
				ContolMetod = Data.ContolMetod;
		        DrawMiniMap = Data.DrawMiniMap;
		        DrawCarInfo = Data.DrawCarInfo;
		        DrawCarControls = Data.DrawCarControls;
		        DrawMenuButtons = Data.DrawMenuButtons;
                
                return true;
            }

            return false;

        }
        public void Save()
        {
			string myFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string Path = System.IO.Path.Combine(myFolder, "options" + OptionsVersion + ".rgo");
            
            // Declared without new, so C# requires every field to be assigned before Data is
            // passed on. A field added to OptionsData but not set here will not compile.
            OptionsData Data;
            
            Data.TrackQualityLavel = TrackQualityLavel;
            Data.DrawWheelsTrace = DrawWheelsTrace;
            Data.MapObjects = MapObjects;
            Data.Particals = Particals;
            Data.Reflections = Reflections;
            Data.ReflectionsTrack = ReflectionsTrack;
            Data.ReflectionsCars = ReflectionsCars;
            Data.ReflectionsBigScreen = ReflectionsBigScreen;
            Data.MapTexturing = MapTexturing;
            Data.TractionControl = TractionControl;
            Data.Accelerometer = Accelerometer;
            Data.WheelOrder = WheelOrder;
            Data.WheelMultipler = WheelMultipler;
            Data.DrawMiniMap = DrawMiniMap;
            Data.DrawCarInfo = DrawCarInfo;
            Data.DrawCarControls = DrawCarControls;
            Data.DrawMenuButtons = DrawMenuButtons;
			Data.ContolMetod = ContolMetod;
            
            System.IO.File.WriteAllBytes(Path, StructManager.StructToArray(Data));
        }
    }
}
