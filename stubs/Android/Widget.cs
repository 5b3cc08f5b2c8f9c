// Stand-in for the Android API (Android.Views and Android.Widget): only the members that the app calls, behaving
// as Android does where the app relies on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Text;

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }

        /// <summary>
        /// The id's name in the layout, for the device's screen.
        /// </summary>
        public string IdName { get; set; }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        string text = "";

        public string Hint { get; set; }

        /// <summary>
        /// Raised whenever the text is set, by the person or by the code.
        /// </summary>
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }
    }

    public class EditText : TextView { }

    public class Button : TextView
    {
        public event EventHandler Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class ArrayAdapter
    {
        internal readonly List<object> Items;

        public ArrayAdapter(Context context, int textViewResourceId, IEnumerable objects)
        {
            Items = objects.Cast<object>().ToList();
        }

        /// <summary>
        /// The device draws no drop-down, so the layout is not used.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId, objects) { }
    }

    public class AdapterView : View
    {
        ArrayAdapter adapter;

        public class ItemSelectedEventArgs : EventArgs { }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public int SelectedItemPosition { get; private set; } = -1;

        /// <summary>
        /// A new adapter has its first item selected, if it has one.
        /// </summary>
        public ArrayAdapter Adapter
        {
            get { return adapter; }
            set
            {
                adapter = value;
                SelectedItemPosition = Count > 0 ? 0 : -1;
            }
        }

        public int Count => adapter?.Items.Count ?? 0;

        public object SelectedItem => SelectedItemPosition < 0 ? null : GetItemAtPosition(SelectedItemPosition);

        public object GetItemAtPosition(int position) => adapter.Items[position];

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs());
        }
    }

    public class Spinner : AdapterView { }
}
