// Stands in for Plugin.Segmented: a row of options with a selected index. Setting SelectedSegment
// from code raises nothing; the host's tap (Elegir) sets it and raises OnSegmentSelected.
using System;
using System.Collections.Generic;
using Plugin.Segmented.Event;
using Xamarin.Forms;

namespace Plugin.Segmented.Event
{
    public class SegmentSelectEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }
}

namespace Plugin.Segmented.Control
{
    public class SegmentedControlOption : View
    {
        public string Text { get; set; }
    }

    public class SegmentedControl : View
    {
        public IList<SegmentedControlOption> Children { get; } = new List<SegmentedControlOption>();
        public Color TintColor { get; set; }
        public Color SelectedTextColor { get; set; }
        public int SelectedSegment { get; set; }
        public event EventHandler<SegmentSelectEventArgs> OnSegmentSelected;

        /// <summary>La persona toca la opción indicada.</summary>
        public void Elegir(int indice)
        {
            SelectedSegment = indice;
            OnSegmentSelected?.Invoke(this, new SegmentSelectEventArgs { NewValue = indice });
        }
    }
}
