/*
 * Keeps the editor window's color-effect sliders and their text labels in step, as one part of the
 * EditorView class. Refresh methods re-run an effect's apply-options handler with
 * ApplyOptions.Both. Update methods copy one slider's value into a pair of labels. Reset methods
 * zero a pair of sliders, rewrite their labels, then re-run the same handler. Refresh and Update
 * methods act only when viewModel.EffectIsInitialized() returns true, while Reset methods act only
 * when the effects provider service's CurrentEffect is the matching adjuster type. Labels are
 * built from resource strings: an optional prefix plus the value formatted with a format string
 * read from the resources.
 */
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
        /// Returns the brightness panel to a neutral state. Sixteen sliders go to 0 and each one's
        /// label is rewritten: eight primary sliders and eight range or secondary ones. Only after
        /// that is the brightness apply-options handler run, once.
        /// </summary>
        private void ResetAllEffectLabels()
        {
            // The effects service is resolved on every call. If the current effect is not a
            // brightness adjuster, nothing is reset, so calling this
            // while another effect is active does nothing.
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is BrightnesAdjuster)
            {/*Brightness*/
                // Each slider is written before its label, and the label reads Value back rather
                // than printing a literal 0. WPF coerces Value into the slider's Minimum..Maximum
                // range, so a slider whose Minimum is 5 would show 5 here. Setting Value also
                // raises ValueChanged when the value actually changes, so any handler attached to
                // the slider runs before the label is written.
                HighlightsSlider.Value = 0;
                // The tone labels carry only the number, formatted with the format string from
                // resource 7274. No prefix is added, unlike the two brightness labels in this
                // group.
                HighlightsLabel.Content = HighlightsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                DarkHighlightsSlider.Value = 0;
                DarkHighlightsLabel.Content = DarkHighlightsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                LightMidtonesSlider.Value = 0;
                LightMidtonesLabel.Content = LightMidtonesSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                MidtonesSlider.Value = 0;
                MidtonesLabel.Content = MidtonesSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                DarkMidtonesSlider.Value = 0;
                DarkMidtonesLabel.Content = DarkMidtonesSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                ShadowsSlider.Value = 0;
                ShadowsLabel.Content = ShadowsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                LightShadowsSlider.Value = 0;
                LightShadowsLabel.Content = LightShadowsSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                BrightnessSlider.Value = 0;
                // The overall brightness label is the first in this group to get a text prefix,
                // read from resource 8564, placed ahead of the formatted value.
                BrightnessValueLabel.Content = ResourceStrings.ReadResourceString(8564) + BrightnessSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                // The range sliders feed the matching *SecondLabel controls. Each label is filled
                // from its own slider, so the primary and second label sets stay independent of
                // each other.
                HighlightsRangeSlider.Value = 0;
                HighlightsSecondLabel.Content = HighlightsRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                DarkHighlightsRangeSlider.Value = 0;
                DarkHighlightsSecondLabel.Content = DarkHighlightsRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                LightMidtonesRangeSlider.Value = 0;
                LightMidtonesSecondLabel.Content = LightMidtonesRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                MidtonesRangeSlider.Value = 0;
                MidtonesSecondLabel.Content = MidtonesRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                DarkMidtonesRangeSlider.Value = 0;
                DarkMidtonesSecondLabel.Content = DarkMidtonesRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                LightShadowsRangeSlider.Value = 0;
                LightShadowsSecondLabel.Content = LightShadowsRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                ShadowsRangeSlider.Value = 0;
                ShadowsSecondLabel.Content = ShadowsRangeSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                BrightnessSecondarySlider.Value = 0;
                // BrightnessSecondaryLabel reuses the resource 8564 prefix, so both brightness
                // labels read the same way after a reset.
                BrightnessSecondaryLabel.Content = ResourceStrings.ReadResourceString(8564) + BrightnessSecondarySlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                // The handler is called directly with a null sender and ApplyOptions.Both, so it
                // must not depend on the sender. It runs after every slider in both groups has
                // been zeroed.
                BrightnessSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-runs the gamma apply-options handler with ApplyOptions.Both and a null sender. Before
        /// the view model reports an initialized effect, the call is skipped and nothing changes.
        /// </summary>
        private void RefreshGammaOptions()
        {
            if (viewModel.EffectIsInitialized())
            {
                GammaSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Mirrors the gamma slider into both gamma labels, each built as the resource 8592 prefix
        /// plus the value in the resource 7274 format. Before the effect is initialized, the labels
        /// keep whatever they showed last.
        /// </summary>
        private void UpdateGammaLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // The slider is read once and written to both labels, so both show GammaSlider's
                // value. GammaSecondSlider is not read here.
                double value = GammaSlider.Value;
                GammaLabel.Content = ResourceStrings.ReadResourceString(8592) + value.ToString(ResourceStrings.ReadResourceString(7274));
                GammaSecondLabel.Content = ResourceStrings.ReadResourceString(8592) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Guarded by the type of the service's CurrentEffect rather than by
        /// viewModel.EffectIsInitialized(), so it acts whenever a GammaAdjuster is current. Both
        /// gamma sliders are zeroed and relabeled before the handler runs with ApplyOptions.Both.
        /// </summary>
        private void ResetGammaAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is GammaAdjuster)
            {/*Gamma*/

                GammaSlider.Value = 0;
                GammaLabel.Content = ResourceStrings.ReadResourceString(8592) + GammaSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                // GammaSecondLabel is filled here from GammaSecondSlider, while UpdateGammaLabels
                // fills the same label from GammaSlider.
                GammaSecondSlider.Value = 0;
                GammaSecondLabel.Content = ResourceStrings.ReadResourceString(8592) + GammaSecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                GammaSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Same guard and handler call as RefreshGammaOptions, aimed at the contrast selector. A
        /// null sender is passed.
        /// </summary>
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

        /// <summary>
        /// Contrast labels use the resource 8607 prefix and the resource 7274 number format. When
        /// the effect is not initialized, neither label is touched.
        /// </summary>
        private void UpdateContrastLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from ContrastSlider alone.
                double value = ContrastSlider.Value;
                ContrastLabel.Content = ResourceStrings.ReadResourceString(8607) + value.ToString(ResourceStrings.ReadResourceString(7274));
                ContrastSecondLabel.Content = ResourceStrings.ReadResourceString(8607) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Acts only when a ContrastAdjuster is current. It zeroes ContrastSlider and
        /// ContrastSecondSlider and relabels each from its own slider. Then it runs
        /// ContrastSelector_OnApplyOptionsChanged with ApplyOptions.Both.
        /// </summary>
        private void ResetContrastAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is ContrastAdjuster)
            {/*Contrast*/

                ContrastSlider.Value = 0;
                ContrastLabel.Content = ResourceStrings.ReadResourceString(8607) + ContrastSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                ContrastSecondSlider.Value = 0;
                ContrastSecondLabel.Content = ResourceStrings.ReadResourceString(8607) + ContrastSecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                ContrastSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-runs the fill-light handler with ApplyOptions.Both once the view model reports an
        /// initialized effect. Otherwise nothing happens.
        /// </summary>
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

        /// <summary>
        /// Fill-light labels use the resource 8628 prefix. Both labels show FillLightSlider's
        /// value, as read once above.
        /// </summary>
        private void UpdateFillLightLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from FillLightSlider alone.
                double value = FillLightSlider.Value;
                FillLightLabel.Content = ResourceStrings.ReadResourceString(8628) + value.ToString(ResourceStrings.ReadResourceString(7274));
                FillLightSecondLabel.Content = ResourceStrings.ReadResourceString(8628) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Zeroes both fill-light sliders and relabels them, but only while a FillLightAdjuster is
        /// the service's current effect. The handler runs last, after the labels already read the
        /// reset values.
        /// </summary>
        private void ResetFillLightAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is FillLightAdjuster)
            {/*Fill Light*/

                FillLightSlider.Value = 0;
                FillLightLabel.Content = ResourceStrings.ReadResourceString(8628) + FillLightSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                FillLightSecondSlider.Value = 0;
                FillLightSecondLabel.Content = ResourceStrings.ReadResourceString(8628) + FillLightSecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                FillLightSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-runs the exposure handler with ApplyOptions.Both and a null sender, gated on an
        /// initialized effect.
        /// </summary>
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

        /// <summary>
        /// Exposure labels use the resource 8653 prefix and the shared resource 7274 number format.
        /// </summary>
        private void UpdateExposureLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from ExposureSlider alone.
                double value = ExposureSlider.Value;
                ExposureLabel.Content = ResourceStrings.ReadResourceString(8653) + value.ToString(ResourceStrings.ReadResourceString(7274));
                ExposureSecondLabel.Content = ResourceStrings.ReadResourceString(8653) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Acts only while an ExposureAdjuster is current. It zeroes ExposureSlider and
        /// ExposureSecondSlider, relabels each from its own slider, then re-runs the exposure
        /// handler.
        /// </summary>
        private void ResetExposureAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is ExposureAdjuster)
            {/*Exposure*/

                ExposureSlider.Value = 0;
                ExposureLabel.Content = ResourceStrings.ReadResourceString(8653) + ExposureSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                ExposureSecondSlider.Value = 0;
                ExposureSecondLabel.Content = ResourceStrings.ReadResourceString(8653) + ExposureSecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                ExposureSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-runs the saturation handler with ApplyOptions.Both once the effect is initialized.
        /// </summary>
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

        /// <summary>
        /// Saturation labels use the resource 8674 prefix. A slider value of 0 is formatted the
        /// same way as any other value, through the resource 7274 format.
        /// </summary>
        private void UpdateSaturationLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from SaturationSlider alone.
                double value = SaturationSlider.Value;
                SaturationLabel.Content = ResourceStrings.ReadResourceString(8674) + value.ToString(ResourceStrings.ReadResourceString(7274));
                SaturationSecondLabel.Content = ResourceStrings.ReadResourceString(8674) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        /// <summary>
        /// Acts only while a SaturationAdjuster is current. Both saturation sliders are zeroed and
        /// relabeled before SaturationSelector_OnApplyOptionsChanged runs with ApplyOptions.Both.
        /// </summary>
        private void ResetSaturationAndApply()
        {
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is SaturationAdjuster)
            {/*Saturation*/

                SaturationSlider.Value = 0;
                SaturationLabel.Content = ResourceStrings.ReadResourceString(8674) + SaturationSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                SaturationSecondSlider.Value = 0;
                SaturationSecondLabel.Content = ResourceStrings.ReadResourceString(8674) + SaturationSecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                SaturationSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-runs the vibrance handler with ApplyOptions.Both and a null sender once the effect is
        /// initialized.
        /// </summary>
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

        /// <summary>
        /// Vibrance labels use the resource 8699 prefix together with the resource 7274 number
        /// format.
        /// </summary>
        private void UpdateVibranceLabels()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Both labels are filled from VibranceSlider alone.
                double value = VibranceSlider.Value;
                VibranceLabel.Content = ResourceStrings.ReadResourceString(8699) + value.ToString(ResourceStrings.ReadResourceString(7274));
                VibranceSecondLabel.Content = ResourceStrings.ReadResourceString(8699) + value.ToString(ResourceStrings.ReadResourceString(7274));
            }
        }

        private void ResetVibranceAndApply()
        {
            // When the current effect is not the vibrance adjuster this reset handles, nothing
            // changes.
            if (ServiceManager.Resolve<Services.Effects.EffectsProvider.IEffectsProviderService>().CurrentEffect is VibranceAdjuster)
            {/*Vibrance*/

                // As in the other resets, each slider is set before its label reads it back, so
                // the label shows the value the slider actually holds after coercion.
                VibranceSlider.Value = 0;
                VibranceLabel.Content = ResourceStrings.ReadResourceString(8699) + VibranceSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));
                VibranceSecondSlider.Value = 0;
                VibranceSecondLabel.Content = ResourceStrings.ReadResourceString(8699) + VibranceSecondSlider.Value.ToString(ResourceStrings.ReadResourceString(7274));

                VibranceSelector_OnApplyOptionsChanged(null, new ApplyOptionsEventArgs()
                {
                    Option = Model.Editor.Effects.FilterEffects.ApplyOptions.Both
                });
            }
        }

        /// <summary>
        /// Re-runs the RGBY selector's handler with ApplyOptions.Both once the view model reports
        /// an initialized effect.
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
        /// Copies the blue slider into its two labels as a whole number, only once the effect is
        /// initialized.
        /// </summary>
        private void UpdateIntegerLabelsOne()
        {
            if (viewModel.EffectIsInitialized())
            {
                // The cast truncates toward zero, so 12.7 becomes 12 and -3.9 becomes -3. The
                // integer is then formatted with the resource 8587 format, not the 7274 format
                // used by the double-valued labels.
                int value = (int)BlueSlider.Value;
                BlueLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
                BlueSecondLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
            }
        }

        /// <summary>
        /// Same steps as UpdateIntegerLabelsOne, applied to GreenSlider and the two green labels.
        /// </summary>
        private void UpdateIntegerLabelsTwo()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Truncated like the blue value, so a green slider at 99.9 is shown as 99.
                int value = (int)GreenSlider.Value;
                GreenLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
                GreenSecondLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
            }
        }

        /// <summary>
        /// Same steps as UpdateIntegerLabelsOne, applied to RedSlider and the two red labels.
        /// </summary>
        private void UpdateIntegerLabelsThree()
        {
            if (viewModel.EffectIsInitialized())
            {
                // Truncated toward zero before formatting, so a red slider at 0.5 shows as 0.
                int value = (int)RedSlider.Value;
                RedLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
                RedSecondLabel.Content = value.ToString(ResourceStrings.ReadResourceString(8587));
            }
        }
    }
}
