/*
 * A numeric up/down control. The minus and plus handlers step CurrentValue by Change, and each
 * accepted change goes through ChangeProperties. That method keeps the value inside
 * MinValue..MaxValue, rounds it to one decimal, rebuilds the Prefix+value+Suffix label, toggles
 * the buttons and raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MPO_Editor.Utils.UserControls
{
    /// <summary>
    /// Interaction logic for Stepper.xaml
    /// </summary>
    public partial class Stepper : ContentControl, INotifyPropertyChanged
    {

        public static readonly DependencyProperty CurrentValueProperty =
           DependencyProperty.Register("CurrentValue", typeof(double),
             typeof(Stepper), new PropertyMetadata(0.0));

        public Stepper()
        {
            // InitializeComponent must run first because it creates Content, the label and the
            // buttons; the next line then makes this control the content's DataContext.
            InitializeComponent();
            ((FrameworkElement)this.Content).DataContext = this;
            MaxValue = 10;
            MinValue = -10;
            // 0 equals the registered default, so the setter's difference test fails and nothing
            // is stored; the label is first written in OnRender.
            CurrentValue = 0;
            Change = 1;
            Prefix = "";
            Suffix = "";
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            valueLabel.Content = String.Format("{0}{1}{2}", Prefix, CurrentValue, Suffix);
        }

        public double CurrentValue
        {
            get {
                if(valueLabel.Content != null)
                {
                    string cs = valueLabel.Content.ToString();
                    double curv = (double)GetValue(CurrentValueProperty);
                    // The stored value is matched as one-decimal text, so 2.5 matches "2.5"; any
                    // other label text is rebuilt from the stored value.
                    if (!cs.Contains(curv.ToString("F1")))
                        valueLabel.Content = String.Format("{0}{1}{2}", Prefix, GetValue(CurrentValueProperty), Suffix);
                }
                return (double)GetValue(CurrentValueProperty);
            }

            set 
            {
                // Differences of 0.001 or less count as no change and raise no event; reading
                // CurrentValue here may also refresh the label.
                if (Math.Abs(CurrentValue - value) > 0.001)
                {
                    // change value
                    ChangeProperties(CurrentValueProperty, value);
                }
                
            }
        }

        private void ChangeProperties(DependencyProperty sender, double value, [CallerMemberName] String propertyName = null)
        {

            // Out-of-range values are dropped without notice. With Change 3 and MaxValue 10, plus
            // from 9 gives 12, which is ignored, so the value stays 9 and plus stays enabled.
            if (value >= MinValue)
            {
                if (value <= MaxValue)
                {
                    SetValue(sender, Math.Round(value, 1));
                    MaxMinCheck();
                    valueLabel.Content = String.Format("{0}{1}{2}", Prefix, CurrentValue, Suffix);
                    // call delegate
                    if (PropertyChanged != null)
                    {
                        // CallerMemberName fills propertyName, which is "CurrentValue" when called
                        // from that setter.
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    }
                }

            }

        }



        public event PropertyChangedEventHandler PropertyChanged;

        public double MaxValue { get; set;}
        public double MinValue { get; set; }
        public double Change { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }

        protected void minusBtn_Click(object sender, RoutedEventArgs e)
        {
            CurrentValue = CurrentValue - Change;

        }

        protected void plusBtn_Click(object sender, RoutedEventArgs e)
        {
            CurrentValue = CurrentValue + Change;

        }

        private void MaxMinCheck()
        {
            if (Math.Round(CurrentValue,1) == MinValue)
                minusButton.IsEnabled = false;
            else
                minusButton.IsEnabled = true;

            if (Math.Round(CurrentValue,1) == MaxValue)
                plusButton.IsEnabled = false;
            else
                plusButton.IsEnabled = true;

        }
    }
}
