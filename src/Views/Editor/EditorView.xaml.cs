using System.Threading;
using MPO_Editor.ViewModels.Editor;

namespace MPO_Editor.Views.Editor
{
    public partial class EditorView : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Readonly, so it can only be set in a constructor or a field initializer. Every handler
        /// in the window therefore works with the same view model for the whole life of the window.
        /// </summary>
        private readonly EditorViewModel viewModel;

        /// <summary>
        /// WPF elements belong to the thread that created them. Code running on this thread must
        /// not read or set any of the controls below directly. It has to go through the window's
        /// Dispatcher, or WPF throws InvalidOperationException. The field is not readonly, so it
        /// can be pointed at a new Thread. A Thread that has already run cannot be started again;
        /// Start then throws ThreadStateException.
        /// </summary>
        private Thread histogramThread;

        /// <summary>
        /// Like any reference field, each control field below holds null until it is assigned. They
        /// are internal and not readonly, so any type in the same assembly can read them and can
        /// also overwrite them.
        /// </summary>
        internal System.Windows.Controls.Grid RootGrid;
        internal System.Windows.Controls.ColumnDefinition LeftColumn;
        internal System.Windows.Controls.ColumnDefinition RightColumn;
        internal System.Windows.Controls.Canvas LeftCanvas;
        internal System.Windows.Controls.Canvas CenterCanvas;
        internal MPO_Editor.Utils.ViewSideUtils.VisualWrapper VisualWrapper;
        internal System.Windows.Controls.Canvas TopCanvas;
        internal System.Windows.Controls.Canvas BottomCanvas;
        internal System.Windows.Controls.Canvas GridCanvas;
        internal System.Windows.Controls.Canvas OverlayCanvas;
        internal System.Windows.Controls.Canvas SelectionCanvas;
        internal System.Windows.Controls.Canvas PreviewCanvas;
        internal System.Windows.Controls.Canvas MarkerCanvas;
        /// <summary>
        /// The first adjustment block is a list box followed by panels. Each panel pairs an
        /// apply-option selector with a label and a slider, except the seventh, which holds only a
        /// selector. After the panels come two check boxes and a stepper.
        /// </summary>
        internal System.Windows.Controls.Grid OptionsGrid;
        internal System.Windows.Controls.ListBox PresetListBox;
        internal System.Windows.Controls.StackPanel FirstOptionsPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector FirstOptionsSelector;
        internal System.Windows.Controls.Label FirstLabel;
        internal System.Windows.Controls.Slider FirstSlider;
        internal System.Windows.Controls.StackPanel SecondPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector SecondSelector;
        internal System.Windows.Controls.Label SecondLabel;
        internal System.Windows.Controls.Slider SecondSlider;
        internal System.Windows.Controls.StackPanel ThirdPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector ThirdSelector;
        internal System.Windows.Controls.Label ThirdLabel;
        internal System.Windows.Controls.Slider ThirdSlider;
        internal System.Windows.Controls.StackPanel FourthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector FourthSelector;
        internal System.Windows.Controls.Label FourthLabel;
        internal System.Windows.Controls.Slider FourthSlider;
        internal System.Windows.Controls.StackPanel FifthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector FifthSelector;
        internal System.Windows.Controls.Label FifthLabel;
        internal System.Windows.Controls.Slider FifthSlider;
        internal System.Windows.Controls.StackPanel SixthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector SixthSelector;
        internal System.Windows.Controls.Label SixthLabel;
        internal System.Windows.Controls.Slider SixthSlider;
        internal System.Windows.Controls.StackPanel SeventhPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector SeventhSelector;
        internal System.Windows.Controls.CheckBox FirstCheckBox;
        internal System.Windows.Controls.CheckBox SecondCheckBox;
        internal MPO_Editor.Utils.UserControls.Stepper FirstStepper;
        /// <summary>
        /// The ordinal in a name counts only controls of the same kind. A matching number does not
        /// mean two controls belong together. For example, EighthSelector is declared beside
        /// TenthSlider and TenthLabel, not beside EighthSlider.
        /// </summary>
        internal System.Windows.Controls.Slider EighthSlider;
        internal System.Windows.Controls.StackPanel EighthPanel;
        internal System.Windows.Controls.Label EighthLabel;
        internal System.Windows.Controls.Slider NinthSlider;
        internal System.Windows.Controls.StackPanel NinthPanel;
        internal System.Windows.Controls.Label NinthLabel;
        internal System.Windows.Controls.Slider TenthSlider;
        internal System.Windows.Controls.StackPanel TenthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector EighthSelector;
        internal System.Windows.Controls.Label TenthLabel;
        internal System.Windows.Controls.Slider EleventhSlider;
        internal System.Windows.Controls.StackPanel EleventhPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector NinthSelector;
        internal System.Windows.Controls.Label EleventhLabel;
        internal System.Windows.Controls.Slider TwelfthSlider;
        internal System.Windows.Controls.StackPanel TwelfthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TenthSelector;
        internal System.Windows.Controls.Label TwelfthLabel;
        internal System.Windows.Controls.Slider ThirteenthSlider;
        internal System.Windows.Controls.Grid DetailGrid;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector EleventhSelector;
        internal System.Windows.Controls.Label BrightnessValueLabel;
        /// <summary>
        /// Slider ordinals also count sliders that carry a descriptive name. BrightnessSlider takes
        /// the fourteenth place, so the next numbered one is FifteenthSlider. LightShadowsSlider
        /// and DarkMidtonesSlider take 16 and 17, which puts EighteenthSlider after them.
        /// LightMidtonesSlider, DarkHighlightsSlider and HighlightsSlider take 19 to 21, so the
        /// next numbered slider is TwentySecondSlider.
        /// </summary>
        internal System.Windows.Controls.Slider BrightnessSlider;
        internal System.Windows.Controls.StackPanel ThirteenthPanel;
        internal System.Windows.Controls.Slider FifteenthSlider;
        internal System.Windows.Controls.Slider LightShadowsSlider;
        internal System.Windows.Controls.Slider DarkMidtonesSlider;
        internal System.Windows.Controls.Slider EighteenthSlider;
        internal System.Windows.Controls.Slider LightMidtonesSlider;
        internal System.Windows.Controls.Slider DarkHighlightsSlider;
        internal System.Windows.Controls.Slider HighlightsSlider;
        internal System.Windows.Controls.StackPanel TwentySecondPanel;
        /// <summary>
        /// Labels are counted the same way. BrightnessValueLabel is the thirteenth,
        /// DarkMidtonesLabel and MidtonesLabel the sixteenth and seventeenth, and
        /// DarkHighlightsLabel and HighlightsLabel the nineteenth and twentieth. That is why the
        /// next numbered label is TwentyFirstLabel.
        /// </summary>
        internal System.Windows.Controls.Label FourteenthLabel;
        internal System.Windows.Controls.Label FifteenthLabel;
        internal System.Windows.Controls.Label DarkMidtonesLabel;
        internal System.Windows.Controls.Label MidtonesLabel;
        internal System.Windows.Controls.Label EighteenthLabel;
        internal System.Windows.Controls.Label DarkHighlightsLabel;
        internal System.Windows.Controls.Label HighlightsLabel;
        internal System.Windows.Controls.StackPanel TwentyThirdPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TwelfthSelector;
        internal System.Windows.Controls.StackPanel TwentyFourthPanel;
        internal System.Windows.Controls.Slider TwentySecondSlider;
        internal System.Windows.Controls.Slider TwentyThirdSlider;
        internal System.Windows.Controls.Slider TwentyFourthSlider;
        internal System.Windows.Controls.Slider TwentyFifthSlider;
        internal System.Windows.Controls.StackPanel TwentySixthPanel;
        internal System.Windows.Controls.Label TwentyFirstLabel;
        internal System.Windows.Controls.Label TwentySecondLabel;
        internal System.Windows.Controls.Label TwentyThirdLabel;
        internal System.Windows.Controls.Label TwentyFourthLabel;
        internal System.Windows.Controls.Button FirstButton;
        internal System.Windows.Controls.StackPanel TwentySeventhPanel;
        internal System.Windows.Controls.Button SecondButton;
        internal System.Windows.Controls.Button ThirdButton;
        internal System.Windows.Controls.Button FourthButton;
        internal System.Windows.Controls.Button FifthButton;
        internal System.Windows.Controls.Button SixthButton;
        internal System.Windows.Controls.Button SeventhButton;
        internal System.Windows.Controls.Button EighthButton;
        internal System.Windows.Controls.ListBox SecondListBox;
        internal System.Windows.Controls.Expander FirstExpander;
        internal System.Windows.Controls.Button NinthButton;
        internal System.Windows.Controls.Button TenthButton;
        internal System.Windows.Controls.Button EleventhButton;
        internal System.Windows.Controls.Button TwelfthButton;
        internal System.Windows.Controls.Expander SecondExpander;
        internal System.Windows.Controls.Button ThirteenthButton;
        internal System.Windows.Controls.Button FourteenthButton;
        internal System.Windows.Controls.Button FifteenthButton;
        internal System.Windows.Controls.Button SixteenthButton;
        internal System.Windows.Controls.Expander ThirdExpander;
        internal System.Windows.Controls.Button SeventeenthButton;
        internal System.Windows.Controls.Button EighteenthButton;
        internal System.Windows.Controls.Button NineteenthButton;
        internal System.Windows.Controls.Expander FourthExpander;
        internal System.Windows.Controls.Button TwentiethButton;
        internal System.Windows.Controls.Button TwentyFirstButton;
        internal System.Windows.Controls.Button TwentySecondButton;
        internal System.Windows.Controls.Expander FifthExpander;
        internal System.Windows.Controls.Button TwentyThirdButton;
        internal System.Windows.Controls.Button TwentyFourthButton;
        internal System.Windows.Controls.Button TwentyFifthButton;
        internal System.Windows.Controls.Expander SixthExpander;
        internal System.Windows.Controls.Button TwentySixthButton;
        internal System.Windows.Controls.StackPanel TwentyEighthPanel;
        internal System.Windows.Controls.Button TwentySeventhButton;
        internal System.Windows.Controls.Button TwentyEighthButton;
        internal System.Windows.Controls.Button TwentyNinthButton;
        internal System.Windows.Controls.StackPanel TwentyNinthPanel;
        internal System.Windows.Controls.Button ThirtiethButton;
        internal System.Windows.Controls.Button ThirtyFirstButton;
        /// <summary>
        /// From here the same kinds of controls repeat in nearly the same order as the block under
        /// OptionsGrid. The sequence is a list box, panels of selector, label and slider, a panel
        /// with only a selector, two check boxes and a stepper, tone sliders and labels, then
        /// buttons and expanders. Ordinals continue from the first block rather than restarting.
        /// ThirdListBox stands where PresetListBox stands above, and ThirtiethPanel where
        /// FirstOptionsPanel does.
        /// </summary>
        internal System.Windows.Controls.Grid SummaryGrid;
        internal System.Windows.Controls.ListBox ThirdListBox;
        internal System.Windows.Controls.StackPanel ThirtiethPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector ThirteenthSelector;
        internal System.Windows.Controls.Label TwentyFifthLabel;
        internal System.Windows.Controls.Slider TwentySixthSlider;
        internal System.Windows.Controls.StackPanel ThirtyFirstPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector FourteenthSelector;
        internal System.Windows.Controls.Label TwentySixthLabel;
        internal System.Windows.Controls.Slider TwentySeventhSlider;
        internal System.Windows.Controls.StackPanel ThirtySecondPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector FifteenthSelector;
        internal System.Windows.Controls.Label TwentySeventhLabel;
        internal System.Windows.Controls.Slider TwentyEighthSlider;
        internal System.Windows.Controls.StackPanel ThirtyThirdPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector SixteenthSelector;
        internal System.Windows.Controls.Label TwentyEighthLabel;
        internal System.Windows.Controls.Slider TwentyNinthSlider;
        internal System.Windows.Controls.StackPanel ThirtyFourthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector SeventeenthSelector;
        internal System.Windows.Controls.Label TwentyNinthLabel;
        internal System.Windows.Controls.Slider ThirtiethSlider;
        internal System.Windows.Controls.StackPanel ThirtyFifthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector EighteenthSelector;
        internal System.Windows.Controls.Label ThirtiethLabel;
        internal System.Windows.Controls.Slider ThirtyFirstSlider;
        internal System.Windows.Controls.StackPanel ThirtySixthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector NineteenthSelector;
        internal System.Windows.Controls.CheckBox ThirdCheckBox;
        internal System.Windows.Controls.CheckBox FourthCheckBox;
        internal MPO_Editor.Utils.UserControls.Stepper SecondStepper;
        /// <summary>
        /// The order here differs slightly from the first block. In this block the second and
        /// fourth slider panels each carry a selector. In the first block, only the first and third
        /// of the matching panels are followed by one.
        /// </summary>
        internal System.Windows.Controls.Slider ThirtySecondSlider;
        internal System.Windows.Controls.StackPanel ThirtySeventhPanel;
        internal System.Windows.Controls.Label ThirtyFirstLabel;
        internal System.Windows.Controls.Slider ThirtyThirdSlider;
        internal System.Windows.Controls.StackPanel ThirtyEighthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TwentiethSelector;
        internal System.Windows.Controls.Label ThirtySecondLabel;
        internal System.Windows.Controls.Slider ThirtyFourthSlider;
        internal System.Windows.Controls.StackPanel ThirtyNinthPanel;
        internal System.Windows.Controls.Label ThirtyThirdLabel;
        internal System.Windows.Controls.Slider ThirtyFifthSlider;
        internal System.Windows.Controls.StackPanel FortiethPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TwentyFirstSelector;
        internal System.Windows.Controls.Label ThirtyFourthLabel;
        internal System.Windows.Controls.Slider ThirtySixthSlider;
        internal System.Windows.Controls.StackPanel FortyFirstPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TwentySecondSelector;
        internal System.Windows.Controls.Label ThirtyFifthLabel;
        internal System.Windows.Controls.Slider ThirtySeventhSlider;
        internal System.Windows.Controls.Grid PreviewGrid;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TwentyThirdSelector;
        /// <summary>
        /// BrightnessSecondaryLabel takes the thirty-sixth label place. ShadowsSecondLabel,
        /// LightShadowsSecondLabel and DarkMidtonesSecondLabel take 37 to 39, so FortiethLabel
        /// follows them.
        /// </summary>
        internal System.Windows.Controls.Label BrightnessSecondaryLabel;
        internal System.Windows.Controls.Slider ThirtyEighthSlider;
        internal System.Windows.Controls.StackPanel FortySecondPanel;
        /// <summary>
        /// Named sliders again hold places in the count. ShadowsRangeSlider is the 39th,
        /// DarkMidtonesRangeSlider the 41st and DarkHighlightsRangeSlider the 44th. That is why
        /// FortiethSlider, FortySecondSlider, FortyThirdSlider and FortyFifthSlider fall between
        /// them.
        /// </summary>
        internal System.Windows.Controls.Slider ShadowsRangeSlider;
        internal System.Windows.Controls.Slider FortiethSlider;
        internal System.Windows.Controls.Slider DarkMidtonesRangeSlider;
        internal System.Windows.Controls.Slider FortySecondSlider;
        internal System.Windows.Controls.Slider FortyThirdSlider;
        internal System.Windows.Controls.Slider DarkHighlightsRangeSlider;
        internal System.Windows.Controls.Slider FortyFifthSlider;
        internal System.Windows.Controls.StackPanel FortyThirdPanel;
        internal System.Windows.Controls.Label ShadowsSecondLabel;
        internal System.Windows.Controls.Label LightShadowsSecondLabel;
        internal System.Windows.Controls.Label DarkMidtonesSecondLabel;
        internal System.Windows.Controls.Label FortiethLabel;
        internal System.Windows.Controls.Label FortyFirstLabel;
        internal System.Windows.Controls.Label DarkHighlightsSecondLabel;
        internal System.Windows.Controls.Label FortyThirdLabel;
        internal System.Windows.Controls.StackPanel FortyFourthPanel;
        internal MPO_Editor.Utils.UserControls.ApplyOptionsSelector TwentyFourthSelector;
        internal System.Windows.Controls.StackPanel FortyFifthPanel;
        internal System.Windows.Controls.Slider FortySixthSlider;
        internal System.Windows.Controls.Slider FortySeventhSlider;
        internal System.Windows.Controls.Slider FortyEighthSlider;
        internal System.Windows.Controls.Slider FortyNinthSlider;
        internal System.Windows.Controls.StackPanel FortySixthPanel;
        internal System.Windows.Controls.Label FortyFourthLabel;
        internal System.Windows.Controls.Label FortyFifthLabel;
        internal System.Windows.Controls.Label FortySixthLabel;
        internal System.Windows.Controls.Label FortySeventhLabel;
        /// <summary>
        /// Button ordinals run on from the first block's last button, SixtySecondButton excepted.
        /// ThirtySecondButton here follows ThirtyFirstButton there, and the count ends with
        /// SixtySecondButton below.
        /// </summary>
        internal System.Windows.Controls.Button ThirtySecondButton;
        internal System.Windows.Controls.StackPanel FortySeventhPanel;
        internal System.Windows.Controls.Button ThirtyThirdButton;
        internal System.Windows.Controls.Button ThirtyFourthButton;
        internal System.Windows.Controls.Button ThirtyFifthButton;
        internal System.Windows.Controls.Button ThirtySixthButton;
        internal System.Windows.Controls.Button ThirtySeventhButton;
        internal System.Windows.Controls.Button ThirtyEighthButton;
        internal System.Windows.Controls.Button ThirtyNinthButton;
        internal System.Windows.Controls.ListBox FourthListBox;
        internal System.Windows.Controls.Expander SeventhExpander;
        internal System.Windows.Controls.Button FortiethButton;
        internal System.Windows.Controls.Button FortyFirstButton;
        internal System.Windows.Controls.Button FortySecondButton;
        internal System.Windows.Controls.Button FortyThirdButton;
        internal System.Windows.Controls.Expander EighthExpander;
        internal System.Windows.Controls.Button FortyFourthButton;
        internal System.Windows.Controls.Button FortyFifthButton;
        internal System.Windows.Controls.Button FortySixthButton;
        internal System.Windows.Controls.Button FortySeventhButton;
        internal System.Windows.Controls.Expander NinthExpander;
        internal System.Windows.Controls.Button FortyEighthButton;
        internal System.Windows.Controls.Button FortyNinthButton;
        internal System.Windows.Controls.Button FiftiethButton;
        internal System.Windows.Controls.Expander TenthExpander;
        internal System.Windows.Controls.Button FiftyFirstButton;
        internal System.Windows.Controls.Button FiftySecondButton;
        internal System.Windows.Controls.Button FiftyThirdButton;
        internal System.Windows.Controls.Expander EleventhExpander;
        internal System.Windows.Controls.Button FiftyFourthButton;
        internal System.Windows.Controls.Button FiftyFifthButton;
        internal System.Windows.Controls.Button FiftySixthButton;
        internal System.Windows.Controls.Expander TwelfthExpander;
        internal System.Windows.Controls.Button FiftySeventhButton;
        internal System.Windows.Controls.StackPanel FortyEighthPanel;
        internal System.Windows.Controls.Button FiftyEighthButton;
        internal System.Windows.Controls.Button FiftyNinthButton;
        internal System.Windows.Controls.Button SixtiethButton;
        internal System.Windows.Controls.StackPanel FortyNinthPanel;
        internal System.Windows.Controls.Button SixtyFirstButton;
        internal System.Windows.Controls.Button SixtySecondButton;
        /// <summary>
        /// These are declared after both adjustment blocks, so they are counted apart from the
        /// preview canvases declared near the top.
        /// </summary>
        internal System.Windows.Controls.Image FirstImage;
        internal System.Windows.Controls.Image SecondImage;
        internal System.Windows.Controls.Canvas BackgroundCanvas;
        internal System.Windows.Controls.Image cursorImage;
    }
}
