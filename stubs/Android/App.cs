// Stand-in for the Android host (Android.App): the activity base class, its attribute, and the
// launcher that starts the activity marked MainLauncher, as Android does on a phone.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.App
{
    public enum LaunchMode { Standard, SingleTop, SingleTask, SingleInstance }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label;
        public bool MainLauncher;
        public string Icon;
        public string Theme;
        public bool AlwaysRetainTaskState;
        public LaunchMode LaunchMode;
        public Android.Content.PM.ScreenOrientation ScreenOrientation;
        public Android.Content.PM.ConfigChanges ConfigurationChanges;
    }

    public class Activity
    {
        protected virtual void OnCreate(Android.OS.Bundle bundle)
        {
        }

        public void SetContentView(Android.Views.View view)
        {
        }

        /// <summary>
        /// No app store or browser is on this machine: the intent is written to the console.
        /// </summary>
        public void StartActivity(Android.Content.Intent intent)
        {
            Console.WriteLine("StartActivity: " + intent.Action + " " + intent.Data);
        }

        /// <summary>
        /// Android's part of the start: give the app its files folder (SpecialFolder.Personal,
        /// which is $HOME/Documents here), create the launcher activity and call its OnCreate.
        /// </summary>
        public static void Main()
        {
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents"));
            Type type = typeof(Activity).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified, Landscape, Portrait, SensorLandscape }

    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80 }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public string Action;
        public Android.Net.Uri Data;

        public Intent(string action)
        {
            Action = action;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        string text;

        public static Uri Parse(string uriString)
        {
            return new Uri { text = uriString };
        }

        public override string ToString()
        {
            return text;
        }
    }
}
