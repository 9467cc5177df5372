using System.Windows;
using App.Casting;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.UserControls;

namespace MPO_Editor.Views.Editor
{
    public partial class EditorView : Window
    {
        /// <summary>
        /// Resets only the brightness controls. It zeroes sixteen sliders, rewrites each matching
        /// label, and then re-applies once. The other effects have their own Reset…AndApply
        /// methods.
        /// </summary>
        private void ResetAllEffectLabels()
        {
            // The effects service is resolved on every call. If the current effect is not a
            // brightness adjuster, nothing is reset, so calling this
            // while another effect is active does nothing.
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is BrightnesAdjuster)
            {/*Brightness*/
                // WPF coerces Value into the slider's Minimum..Maximum range. If 0 lies outside
                // that range, the slider keeps the nearest bound and the label shows that bound,
                // not 0. Each label is written after its slider so it shows the value that was
                // actually stored.
                HighlightsSlider.Value = 0;
                // Every label in this block uses the format from resource 7274, so the readouts
                // for both sides are formatted alike.
                HighlightsLabel.Content = HighlightsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                DarkHighlightsSlider.Value = 0;
                DarkHighlightsLabel.Content = DarkHighlightsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                LightMidtonesSlider.Value = 0;
                EighteenthLabel.Content = LightMidtonesSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                EighteenthSlider.Value = 0;
                MidtonesLabel.Content = EighteenthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                DarkMidtonesSlider.Value = 0;
                DarkMidtonesLabel.Content = DarkMidtonesSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                FifteenthSlider.Value = 0;
                FourteenthLabel.Content = FifteenthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                LightShadowsSlider.Value = 0;
                FifteenthLabel.Content = LightShadowsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                BrightnessSlider.Value = 0;
                // Only the two Brightness value labels get the prefix from resource 8564. The
                // other brightness labels show the bare number.
                BrightnessValueLabel.Content = ResourceStrings.ReadResourceString(8564) + BrightnessSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                FortyFifthSlider.Value = 0;
                FortyThirdLabel.Content = FortyFifthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                DarkHighlightsRangeSlider.Value = 0;
                DarkHighlightsSecondLabel.Content = DarkHighlightsRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                FortyThirdSlider.Value = 0;
                FortyFirstLabel.Content = FortyThirdSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                FortySecondSlider.Value = 0;
                FortiethLabel.Content = FortySecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                DarkMidtonesRangeSlider.Value = 0;
                DarkMidtonesSecondLabel.Content = DarkMidtonesRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                FortiethSlider.Value = 0;
                LightShadowsSecondLabel.Content = FortiethSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                ShadowsRangeSlider.Value = 0;
                ShadowsSecondLabel.Content = ShadowsRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                ThirtyEighthSlider.Value = 0;
                // Uses the same prefix as BrightnessValueLabel so both brightness readouts are
                // built the same way.
                BrightnessSecondaryLabel.Content = ResourceStrings.ReadResourceString(8564) + ThirtyEighthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                // This must stay after every slider above is zeroed, so the effect is re-applied
                // from the reset values. The sender is null, so the handler must not depend on it.
                // Option Both applies the change to both images instead of one side.
                BrightnessSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-applies the gamma effect to both images without touching the sliders.
        /// </summary>
        private void RefreshGammaOptions()
        {
            // Skips the re-apply when the view model has no initialized effect, so the handler
            // never runs without one.
            if (viewModel.EffectIsInitialized())
            {
                GammaSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Updates the labels only and does not re-apply the effect. It does nothing until the view
        /// model reports an initialized effect.
        /// </summary>
        private void UpdateGammaLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // The slider is read once and written to both labels, so both show FirstSlider's
                // value. TwentySixthSlider is not read here.
                double value = FirstSlider.Value;
                FirstLabel.Content = ResourceStrings.ReadResourceString(8592) + value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentyFifthLabel.Content = ResourceStrings.ReadResourceString(8592) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Guards on the effect type, zeroes both sliders, refreshes both labels, and re-applies to
        /// Both, in that order.
        /// </summary>
        private void ResetGammaAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is GammaAdjuster)
            {/*Gamma*/

                // The label is built after the assignment, so it reflects the stored value,
                // including any coercion.
                FirstSlider.Value = 0;
                FirstLabel.Content = ResourceStrings.ReadResourceString(8592) + FirstSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentySixthSlider.Value = 0;
                TwentyFifthLabel.Content = ResourceStrings.ReadResourceString(8592) + TwentySixthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                // Must stay after both sliders are zeroed so the re-apply sees the reset values.
                GammaSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void RefreshContrastOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                ContrastSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void UpdateContrastLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from SecondSlider alone.
                double value = SecondSlider.Value;
                SecondLabel.Content = ResourceStrings.ReadResourceString(8607) + value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentySixthLabel.Content = ResourceStrings.ReadResourceString(8607) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Same sequence as ResetGammaAndApply, guarded on the contrast adjuster. A different
        /// current effect makes this do nothing.
        /// </summary>
        private void ResetContrastAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is ContrastAdjuster)
            {/*Contrast*/

                SecondSlider.Value = 0;
                SecondLabel.Content = ResourceStrings.ReadResourceString(8607) + SecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentySeventhSlider.Value = 0;
                TwentySixthLabel.Content = ResourceStrings.ReadResourceString(8607) + TwentySeventhSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                ContrastSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void RefreshFillLightOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                FillLightSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void UpdateFillLightLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from SixthSlider alone.
                double value = SixthSlider.Value;
                SixthLabel.Content = ResourceStrings.ReadResourceString(8628) + value.ToString(ResourceStrings.ReadResourceString(7274));
                ThirtiethLabel.Content = ResourceStrings.ReadResourceString(8628) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Same sequence as ResetGammaAndApply, guarded on the fill light adjuster.
        /// </summary>
        private void ResetFillLightAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is FillLightAdjuster)
            {/*Fill Light*/

                SixthSlider.Value = 0;
                SixthLabel.Content = ResourceStrings.ReadResourceString(8628) + SixthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                ThirtyFirstSlider.Value = 0;
                ThirtiethLabel.Content = ResourceStrings.ReadResourceString(8628) + ThirtyFirstSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                FillLightSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void RefreshExposureOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                ExposureSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void UpdateExposureLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from ThirdSlider alone.
                double value = ThirdSlider.Value;
                ThirdLabel.Content = ResourceStrings.ReadResourceString(8653) + value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentySeventhLabel.Content = ResourceStrings.ReadResourceString(8653) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Same sequence as ResetGammaAndApply, guarded on the exposure adjuster.
        /// </summary>
        private void ResetExposureAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is ExposureAdjuster)
            {/*Exposure*/

                ThirdSlider.Value = 0;
                ThirdLabel.Content = ResourceStrings.ReadResourceString(8653) + ThirdSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentyEighthSlider.Value = 0;
                TwentySeventhLabel.Content = ResourceStrings.ReadResourceString(8653) + TwentyEighthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                ExposureSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void RefreshSaturationOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                SaturationSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void UpdateSaturationLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from FourthSlider alone.
                double value = FourthSlider.Value;
                FourthLabel.Content = ResourceStrings.ReadResourceString(8674) + value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentyEighthLabel.Content = ResourceStrings.ReadResourceString(8674) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Same sequence as ResetGammaAndApply, guarded on the saturation adjuster.
        /// </summary>
        private void ResetSaturationAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is SaturationAdjuster)
            {/*Saturation*/

                FourthSlider.Value = 0;
                FourthLabel.Content = ResourceStrings.ReadResourceString(8674) + FourthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentyNinthSlider.Value = 0;
                TwentyEighthLabel.Content = ResourceStrings.ReadResourceString(8674) + TwentyNinthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                SaturationSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void RefreshVibranceOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                VibranceSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        private void UpdateVibranceLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from FifthSlider alone.
                double value = FifthSlider.Value;
                FifthLabel.Content = ResourceStrings.ReadResourceString(8699) + value.ToString(ResourceStrings.ReadResourceString(7274));
                TwentyNinthLabel.Content = ResourceStrings.ReadResourceString(8699) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        private void ResetVibranceAndApply()
        {
            // When the current effect is not the vibrance adjuster this reset handles, nothing
            // changes.
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is VibranceAdjuster)
            {/*Vibrance*/

                FifthSlider.Value = 0;
                FifthLabel.Content = ResourceStrings.ReadResourceString(8699) + FifthSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                ThirtiethSlider.Value = 0;
                TwentyNinthLabel.Content = ResourceStrings.ReadResourceString(8699) + ThirtiethSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                // Must stay after both sliders are zeroed, as in the other resets.
                VibranceSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Same guard and Both re-apply as the other Refresh methods. The sliders and labels are
        /// left as they are.
        /// </summary>
        private void RefreshRgbyOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                RGBYSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Each of the three integer methods writes one slider's truncated value to a pair of
        /// labels using the format from resource 8587. None of them re-applies the effect.
        /// </summary>
        private void UpdateIntegerLabelsOne()
        {
            if (viewModel.EffectIsInitialized())
            {
                // The cast truncates toward zero instead of rounding, so 3.7 shows as 3 and -2.6
                // as -2. A fractional slider value therefore shows a different number here.
                int value = (int)TwentyFourthSlider.Value;
                TwentyThirdLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
                FortySixthLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
            }
        }

        private void UpdateIntegerLabelsTwo()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Truncates toward zero like UpdateIntegerLabelsOne, so 4.9 shows as 4.
                int value = (int)TwentyThirdSlider.Value;
                TwentySecondLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
                FortyFifthLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
            }
        }

        private void UpdateIntegerLabelsThree()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Truncates toward zero like UpdateIntegerLabelsOne, so -0.5 shows as 0.
                int value = (int)TwentySecondSlider.Value;
                TwentyFirstLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
                FortyFourthLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
            }
        }
    }
}
