// Stands in for Plugin.InputKit (Plugin.InputKit.Shared.Controls): CheckBox, RadioButton and
// RadioButtonGroupView. Changing IsChecked raises CheckChanged; checking a radio button (or
// setting SelectedIndex) selects it in its group and raises SelectedItemChanged.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public enum CheckType { Material }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox));
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default);
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false,
                propertyChanged: (b, o, n) => ((CheckBox)b).CheckChanged?.Invoke(b, EventArgs.Empty));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public CheckType Type { get; set; }
        public Color Color { get; set; }
        public Color IconColor { get; set; }
        public event EventHandler CheckChanged;
    }

    public class RadioButton : View
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false,
                propertyChanged: (b, o, n) =>
                {
                    if ((bool)n && ((RadioButton)b).Parent is RadioButtonGroupView g) g.SelectedIndex = g.Children.IndexOf((RadioButton)b);
                });

        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double TextFontSize { get; set; }
        public Color Color { get; set; }
        public Color CircleColor { get; set; }
    }

    public class RadioButtonGroupView : StackLayout
    {
        int seleccion = -1;
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// SelectedIndex is a plain property here, so XAML cannot bind it, unlike InputKit's
        /// bindable SelectedIndex.
        /// </summary>
        public int SelectedIndex
        {
            get => seleccion;
            set
            {
                if (value == seleccion) return;
                seleccion = value;
                for (int i = 0; i < Children.Count; i++)
                    if (Children[i] is RadioButton r) r.IsChecked = i == value;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
