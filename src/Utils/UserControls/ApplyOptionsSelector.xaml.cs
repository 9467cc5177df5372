using System;
using System.Windows;
using System.Windows.Controls;
using MPO_Editor.Model.Editor.Effects.FilterEffects;

namespace MPO_Editor.Utils.UserControls
{
    /// <summary>
    /// Lets the user choose whether an effect goes to both pictures, the left one only or the
    /// right one only.
    /// </summary>
    public partial class ApplyOptionsSelector : UserControl
    {
        /// <summary>
        /// Set while Sync checks a choice, so the choice the code shows is not reported back.
        /// </summary>
        private bool _syncing;

        public ApplyOptionsSelector()
        {
            InitializeComponent();
            Sync(ApplyOptions.Both);
        }

        /// <summary>
        /// Raised when the user picks another choice.
        /// </summary>
        public event EventHandler<ApplyOptionsEventArgs> OnApplyOptionsChanged;

        /// <summary>
        /// Shows the given choice without raising OnApplyOptionsChanged.
        /// </summary>
        public void Sync(ApplyOptions option)
        {
            _syncing = true;
            ButtonOf(option).IsChecked = true;
            _syncing = false;
        }

        private RadioButton ButtonOf(ApplyOptions option)
        {
            switch (option)
            {
                case ApplyOptions.LeftOnly:
                    return leftOnlyButton;
                case ApplyOptions.RightOnly:
                    return rightOnlyButton;
                default:
                    return bothButton;
            }
        }

        private void Option_Checked(object sender, RoutedEventArgs e)
        {
            if (_syncing || OnApplyOptionsChanged == null)
                return;

            var option = sender == leftOnlyButton ? ApplyOptions.LeftOnly
                : sender == rightOnlyButton ? ApplyOptions.RightOnly
                : ApplyOptions.Both;
            OnApplyOptionsChanged(this, new ApplyOptionsEventArgs { Option = option });
        }
    }
}
