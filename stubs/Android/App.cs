// Stand-in for the Android API (Android.App, Android.OS, Android.Content, Android.Runtime, Android.Text and
// Android.Resource): only the members that the app calls. No Android can be had here; stubs/Android/Device.cs
// plays the device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Views;
using Android.Widget;

namespace Android.Runtime { }

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Content
{
    public class Context { }
}

namespace Android.Text
{
    public class AfterTextChangedEventArgs : EventArgs { }
}

namespace Android
{
    public class Resource
    {
        public class Layout
        {
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
    }

    public class Activity : Content.Context
    {
        /// <summary>
        /// The views of the content, in the order of the layout.
        /// </summary>
        public readonly List<View> Views = new List<View>();

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        internal void Create() => OnCreate(null);

        /// <summary>
        /// Inflates the layout that the app's Resource class names: each element's class is the view's class,
        /// and its id is looked up in Resource.Id.
        /// </summary>
        public void SetContentView(int layoutResID)
        {
            Type resource = GetType().Assembly.GetType(GetType().Namespace + ".Resource");
            string layout = resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == layoutResID).Name;
            string file = GetType().Assembly.GetManifestResourceNames().First(n => n.EndsWith(".layout." + layout + ".axml"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            foreach (XElement element in XDocument.Load(GetType().Assembly.GetManifestResourceStream(file)).Root.Elements())
            {
                var view = (View)Activator.CreateInstance(Type.GetType("Android.Widget." + element.Name.LocalName));
                view.IdName = ((string)element.Attribute(android + "id")).Replace("@+id/", "");
                view.Id = (int)resource.GetNestedType("Id").GetField(view.IdName).GetValue(null);
                if (view is TextView textView)
                {
                    textView.Text = (string)element.Attribute(android + "text");
                    textView.Hint = (string)element.Attribute(android + "hint");
                }
                Views.Add(view);
            }
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Views.Find(view => view.Id == id);
        }
    }
}
