// Plays the Android device: starts the activity marked MainLauncher, prints its screen and does what a person's
// finger does, one command a line from standard input. Part of the stand-in for Android.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Widget;

namespace Android
{
    public static class Device
    {
        public const string Commands = "commands: type ID TEXT | tap ID | pick ID ITEM";

        static int Main()
        {
            Activity activity = Start();
            Console.WriteLine(Screen(activity) + "\n" + Commands + "\n");
            for (string line; (line = Console.ReadLine()) != null;)
            {
                try
                {
                    Do(activity, line);
                }
                catch (Exception e)
                {
                    // As an Android app crashes when an exception escapes one of its handlers.
                    Console.WriteLine("The app has stopped: " + e.Message);
                    return 1;
                }
                Console.WriteLine(Screen(activity) + "\n");
            }
            return 0;
        }

        public static Activity Start()
        {
            Type launcher = typeof(Device).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            activity.Create();
            return activity;
        }

        /// <summary>
        /// Each view's id with its text, or its hint in brackets; a spinner's items with the selected one in
        /// square brackets.
        /// </summary>
        public static string Screen(Activity activity)
        {
            return string.Join("\n", activity.Views.Select(view => view.IdName + ": " + (view is Spinner spinner
                ? string.Join(" ", Enumerable.Range(0, spinner.Count).Select(i => i == spinner.SelectedItemPosition ? "[" + spinner.GetItemAtPosition(i) + "]" : spinner.GetItemAtPosition(i)))
                : ((TextView)view).Text != "" ? ((TextView)view).Text : "(" + ((TextView)view).Hint + ")")));
        }

        /// <summary>
        /// Types TEXT into an EditText, taps a Button or picks a spinner's ITEM.
        /// </summary>
        public static void Do(Activity activity, string command)
        {
            string[] words = command.Trim().Split(' ', 3);
            var view = words.Length > 1 ? activity.Views.Find(v => v.IdName == words[1]) : null;
            string text = words.Length > 2 ? words[2] : "";
            int item = view is Spinner s ? Enumerable.Range(0, s.Count).FirstOrDefault(i => s.GetItemAtPosition(i).ToString() == text, -1) : -1;

            if (words[0] == "type" && view is EditText editText)
                editText.Text = text;
            else if (words[0] == "tap" && view is Button button)
                button.PerformClick();
            else if (words[0] == "pick" && item >= 0)
                ((Spinner)view).SetSelection(item);
            else
                Console.WriteLine(Commands);
        }
    }
}
