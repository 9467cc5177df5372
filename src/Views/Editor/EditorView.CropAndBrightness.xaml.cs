/*
 * Handles teardown of the crop selection in the editor window and supports the brightness panel's
 * labels and settings. RestoreCropView, ClearCropSelection and ReloadHistogram look up the effects
 * provider's current effect as a CropEffect. They remove its selection rectangles and border from
 * LeftCanvas and OverlayCanvas, pick cursor resources by the system cursor width, and bring
 * CenterCanvas forward. The label updaters turn slider values into label text and return early
 * until the view model reports the effect as initialized. The two settings builders may revert the
 * current effect through the history service, then build settings from the sliders. Both return
 * null when there is no current effect.
 */
namespace MPO_Editor.Views.Editor
{
    #region

    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using MPO_Editor.Model.Editor.Effects.FilterEffects;
    using MPO_Editor.Model.Editor.Effects.SelectionEffects;
    using MPO_Editor.Model.Editor.Settings.ColorEffects.Brightness;
    using MPO_Editor.Services.Effects.EffectsHistory;
    using MPO_Editor.Services.Effects.EffectsProvider;
    using MPO_Editor.Services.Settings;
    using MPO_Editor.Services.StereoCursor;
    using MPO_Editor.Utils.UserControls;
    using MPO_Editor.ViewModels.Editor;

    using ServiceManager = MPO_Editor.Services.ServiceManager.ServiceManager;
    using System.Windows.Controls;

    #endregion

    #endregion

    /// <summary>
    ///     Interaction logic for EditorView.xaml
    /// </summary>
    public partial class EditorView : Window
    {
        #region Methods

        /// <summary>
        ///     Removes the crop selection and restores the editing view.
        /// </summary>
        private void RestoreCropView()
        {
            #region Setting cursors

            // A system cursor wider than 32 selects the 224 resource and 32 or less selects the
            // 196 one. For example, width 48 gives HandCursor224 and width 32 gives HandCursor196.
            if (SystemParameters.CursorWidth > 32)
            {
                this.Cursor = ((FrameworkElement)this.Resources["HandCursor224"]).Cursor;
            }
            else
            {
                this.Cursor = ((FrameworkElement)this.Resources["HandCursor196"]).Cursor;
            }


            // cursorImage is an Image separate from the window's Cursor, so it has to be reset
            // here as well.
            cursorImage.Source = StereoCursorService.ArrowCursor;
            #endregion
            // The current effect must be a CropEffect or null here, because a direct cast throws
            // for any other effect type. ClearCropSelection uses 'as' instead.
            CropEffect CropEffect = (CropEffect)ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect;

            if (CropEffect != null)
            {
                // Teardown runs only when both selection rectangles exist. If selectionRectangle2
                // is null, nothing is removed, the Border included, and the preview is not
                // refreshed.
                if (CropEffect.selectionRectangle != null)
                {
                    if (CropEffect.selectionRectangle2 != null)
                    {
                        // The preview is refreshed before the selection visuals are taken off the
                        // canvases.
                        this.RefreshEffectPreview();


                        #region Remove the selection

                        LeftCanvas.Children.Remove(CropEffect.selectionRectangle);
                        // The Border sits on LeftCanvas beside the first rectangle, while the
                        // second rectangle lives on OverlayCanvas, so each is removed from its own
                        // parent.
                        LeftCanvas.Children.Remove(CropEffect.Border);

                        OverlayCanvas.Children.Remove(CropEffect.selectionRectangle2);

                        #endregion

                        #region ContentControl Handle

                        // CenterCanvas is raised to z-index 7 and made visible again after the
                        // crop overlay is gone.
                        Panel.SetZIndex(CenterCanvas, 7);
                        CenterCanvas.Visibility = Visibility.Visible;

                        // Histogram visibility is refreshed only when the ShowHistogram setting is
                        // on; otherwise it is left as it was.
                        if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.ShowHistogram)
                        {
                            this.UpdateHistogramVisibility();
                        }

                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Removes whichever crop visuals exist, cancels the selection in CropViewModel and
        /// switches to the selection cursors. It does nothing when the current effect is not a
        /// CropEffect. Unlike RestoreCropView, each visual is handled on its own, so a missing
        /// rectangle does not stop the others from being removed. The CropEffect keeps its
        /// references to the removed visuals.
        /// </summary>
        private void ClearCropSelection()
        {
            CropEffect cropEffect = ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect as CropEffect;

            if (cropEffect != null)
            {
                if (cropEffect.selectionRectangle != null)
                {
                    // Before removal, the rectangle is made transparent and its stroke is set to
                    // zero, with a layout pass after each change.
                    cropEffect.selectionRectangle.Fill = new SolidColorBrush(Colors.Transparent);
                    LeftCanvas.UpdateLayout();


                    cropEffect.selectionRectangle.StrokeThickness = 0;
                    LeftCanvas.UpdateLayout();
                    LeftCanvas.Children.Remove(cropEffect.selectionRectangle);
                    LeftCanvas.UpdateLayout();
                }


                // The Border is hidden the same way: a transparent brush and zero thickness,
                // followed by removal from LeftCanvas.
                if (cropEffect.Border != null)
                {
                    cropEffect.Border.BorderBrush = new SolidColorBrush(Colors.Transparent);
                    LeftCanvas.UpdateLayout();

                    
                    cropEffect.Border.BorderThickness = new Thickness(0,0,0,0);
                    LeftCanvas.UpdateLayout();
                    LeftCanvas.Children.Remove(cropEffect.Border);
                    LeftCanvas.UpdateLayout();
                }


                // The second rectangle belongs to OverlayCanvas, so the layout passes and the
                // removal run on that canvas.
                if (cropEffect.selectionRectangle2 != null)
                {
                    cropEffect.selectionRectangle2.Fill = new SolidColorBrush(Colors.Transparent);

                    OverlayCanvas.UpdateLayout();


                    cropEffect.selectionRectangle2.StrokeThickness = 0;

                    OverlayCanvas.UpdateLayout();
                    OverlayCanvas.Children.Remove(cropEffect.selectionRectangle2);
                    OverlayCanvas.UpdateLayout();
                }

                // The view model's selection is cancelled only after every visual has been
                // detached, so both sides end up with no selection.
                viewModel.CropViewModel.CancelSelection();
                this.UpdateLayout();


                #region Setting cursors

                // The same width test as for the hand cursor applies, here choosing between
                // SelectionCursor224 and SelectionCursor196.
                if (SystemParameters.CursorWidth > 32)
                {
                    this.Cursor = ((FrameworkElement)this.Resources["SelectionCursor224"]).Cursor;
                }
                else
                {
                    this.Cursor = ((FrameworkElement)this.Resources["SelectionCursor196"]).Cursor;
                }

                cursorImage.Source = StereoCursorService.CrossCursor;

                #endregion


                // ShowApplyBtn is cleared because no selection remains to apply.
                this.viewModel.ShowApplyBtn = false;
            }
        }

        /// <summary>
        ///     Clears the crop selection and reloads the histogram.
        /// </summary>
        private void ReloadHistogram()
        {
            // Only a crop effect triggers this path. With any other current effect, nothing
            // happens, including no histogram reload.
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect is CropEffect)
            {
                // ClearCropSelection leaves the selection cursors in place. The steps below then
                // override them, so this method ends with the hand and arrow cursors.
                ClearCropSelection();

                this.UpdateLayout();

                #region Setting cursors

                if (SystemParameters.CursorWidth > 32)
                {
                    this.Cursor = ((FrameworkElement)this.Resources["HandCursor224"]).Cursor;
                }
                else
                {
                    this.Cursor = ((FrameworkElement)this.Resources["HandCursor196"]).Cursor;
                }
                LeftCanvas.UpdateLayout();

                #endregion

                cursorImage.Source = StereoCursorService.ArrowCursor;

                #region Content Control Handle

                // The same CenterCanvas handling as in RestoreCropView, followed by a layout pass
                // before the histogram command runs.
                Panel.SetZIndex(CenterCanvas, 7);
                CenterCanvas.Visibility = Visibility.Visible;
                this.UpdateLayout();

                try
                {
                    // The toggle command runs twice in a row. Any exception from either call is
                    // caught and ignored, and if the first call throws, the second one is skipped.
                    this.viewModel.ToggleHistogramCommand.Execute(null);

                    this.viewModel.ToggleHistogramCommand.Execute(null);
                }
                catch (Exception)
                {
                }

                if (ServiceManager.Resolve<ISettingsService>().Settings.EnviromentSettings.ShowHistogram)
                {
                    this.UpdateHistogramVisibility();
                }

                #endregion
            }
        }

        /// <summary>
        ///     Applies the brightness effect with the Both apply option.
        /// </summary>
        private void ApplyBrightnessEffect()
        {
            // Nothing is applied until the view model reports the effect as initialized.
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            // Reuses the apply-options handler as if the selector had raised it, passing a null
            // sender and the Both option.
            this.BrightnessSelector_OnApplyOptionsChanged(
                null,
                new ApplyOptionsEventArgs { Option = ApplyOptions.Both });
        }

        /// <summary>
        ///     Updates the brightness labels.
        /// </summary>
        private void UpdateBrightnessLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            // The cast truncates toward zero, so 12.7 becomes 12 and -3.9 becomes -3.
            var value = (int)this.BrightnessSlider.Value;

            // Unlike the range labels, the brightness labels always get the SignMathPositive
            // prefix, even for negative values. A value of -5 shows the prefix followed by "-5".
            this.BrightnessValueLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
            this.BrightnessSecondaryLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
        }

        /// <summary>
        ///     Updates the highlights labels.
        /// </summary>
        private void UpdateHighlightsLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            // The prefix is added only when both this slider and HighlightsRangeSlider are
            // non-negative. Otherwise the bare number is shown, which carries its own minus when
            // negative. Both labels always show the same text.
            var value = (int)this.HighlightsSlider.Value;

            // The test reads the raw double values, not the truncated integer. A slider at -0.4
            // therefore takes this branch and shows a bare "0" without the prefix.
            if (this.HighlightsSlider.Value < 0 || this.HighlightsRangeSlider.Value < 0)
            {
                this.HighlightsLabel.Content = value.ToString();
                this.HighlightsSecondLabel.Content = value.ToString();
            }
            else
            {
                this.HighlightsLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.HighlightsSecondLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
            }
        }

        /// <summary>
        ///     Updates the dark highlights labels.
        /// </summary>
        private void UpdateDarkHighlightsLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            var value = (int)this.DarkHighlightsSlider.Value;

            // Same prefix rule, paired with DarkHighlightsRangeSlider. With the slider at 10 and
            // the range slider at -1, both labels show a bare "10".
            if (this.DarkHighlightsSlider.Value < 0 || this.DarkHighlightsRangeSlider.Value < 0)
            {
                this.DarkHighlightsLabel.Content = value.ToString();
                this.DarkHighlightsSecondLabel.Content = value.ToString();
            }
            else
            {
                this.DarkHighlightsLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.DarkHighlightsSecondLabel.Content = string.Format(
                    "{0}{1}",
                    CStringResources.SignMathPositive,
                    value.ToString());
            }
        }

        /// <summary>
        ///     Updates the light midtones labels.
        /// </summary>
        private void UpdateLightMidtonesLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            var value = (int)this.LightMidtonesSlider.Value;

            // This follows the same prefix rule, paired with LightMidtonesRangeSlider.
            if (this.LightMidtonesSlider.Value < 0 || this.LightMidtonesRangeSlider.Value < 0)
            {
                this.LightMidtonesLabel.Content = value.ToString();
                this.LightMidtonesSecondLabel.Content = value.ToString();
            }
            else
            {
                this.LightMidtonesLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.LightMidtonesSecondLabel.Content = string.Format(
                    "{0}{1}",
                    CStringResources.SignMathPositive,
                    value.ToString());
            }
        }

        /// <summary>
        ///     Updates the midtones labels.
        /// </summary>
        private void UpdateMidtonesLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            var value = (int)this.MidtonesSlider.Value;

            // This follows the same prefix rule, paired with MidtonesRangeSlider.
            if (this.MidtonesSlider.Value < 0 || this.MidtonesRangeSlider.Value < 0)
            {
                this.MidtonesLabel.Content = value.ToString();
                this.MidtonesSecondLabel.Content = value.ToString();
            }
            else
            {
                this.MidtonesLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.MidtonesSecondLabel.Content = string.Format(
                    "{0}{1}",
                    CStringResources.SignMathPositive,
                    value.ToString());
            }
        }

        /// <summary>
        ///     Updates the dark midtones labels.
        /// </summary>
        private void UpdateDarkMidtonesLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            var value = (int)this.DarkMidtonesSlider.Value;

            // Same prefix rule, paired with DarkMidtonesRangeSlider. The prefix is dropped if
            // either value is below zero.
            if (this.DarkMidtonesSlider.Value < 0 || this.DarkMidtonesRangeSlider.Value < 0)
            {
                this.DarkMidtonesLabel.Content = value.ToString();
                this.DarkMidtonesSecondLabel.Content = value.ToString();
            }
            else
            {
                this.DarkMidtonesLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.DarkMidtonesSecondLabel.Content = string.Format(
                    "{0}{1}",
                    CStringResources.SignMathPositive,
                    value.ToString());
            }
        }

        /// <summary>
        ///     Updates the light shadows labels.
        /// </summary>
        private void UpdateLightShadowsLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            var value = (int)this.LightShadowsSlider.Value;

            // This follows the same prefix rule, paired with LightShadowsRangeSlider.
            if (this.LightShadowsSlider.Value < 0 || this.LightShadowsRangeSlider.Value < 0)
            {
                this.LightShadowsLabel.Content = value.ToString();
                this.LightShadowsSecondLabel.Content = value.ToString();
            }
            else
            {
                this.LightShadowsLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.LightShadowsSecondLabel.Content = string.Format(
                    "{0}{1}",
                    CStringResources.SignMathPositive,
                    value.ToString());
            }
        }

        /// <summary>
        ///     Updates the shadows labels.
        /// </summary>
        private void UpdateShadowsLabels()
        {
            if (!this.viewModel.EffectIsInitialized())
            {
                return;
            }

            var value = (int)this.ShadowsSlider.Value;

            // Same prefix rule, paired with ShadowsRangeSlider. The truncated value is shown in
            // both labels.
            if (this.ShadowsSlider.Value < 0 || this.ShadowsRangeSlider.Value < 0)
            {
                this.ShadowsLabel.Content = value.ToString();
                this.ShadowsSecondLabel.Content = value.ToString();
            }
            else
            {
                this.ShadowsLabel.Content = string.Format("{0}{1}", CStringResources.SignMathPositive, value.ToString());
                this.ShadowsSecondLabel.Content = string.Format(
                    "{0}{1}",
                    CStringResources.SignMathPositive,
                    value.ToString());
            }
        }

        /// <summary>
        ///     Creates the brightness settings.
        /// </summary>
        /// <param name="CurrentOptions">
        ///     The current options.
        /// </param>
        /// <returns>
        ///     The <see cref="BrightnesSettings" />.
        /// </returns>
        private BrightnesSettings CreateBrightnessSettings(ApplyOptions CurrentOptions)
        {
            // Returns null when there is no current effect, and in that case nothing is reverted.
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect != null)
            {
                // Each call with a current effect first reverts it through the history service,
                // then builds settings from the truncated slider value over the whole spectrum
                // (All).
                ServiceManager.Resolve<IEffectsHistoryService>().RevertCurrentEffect();

                return new BrightnesSettings(
                    (int)this.BrightnessSlider.Value,
                    CurrentOptions,
                    SelectedSpectrum.All);
            }

            return null;
        }

        /// <summary>
        ///     The cumulative range.
        /// </summary>
        /// <param name="CurrentOptions">
        ///     The current options.
        /// </param>
        /// <returns>
        ///     The <see cref="CumulativeRangeBrightnesSettings" />.
        /// </returns>
        private CumulativeRangeBrightnesSettings CreateCumulativeRangeSettings(ApplyOptions CurrentOptions)
        {
            if (ServiceManager.Resolve<IEffectsProviderService>().CurrentEffect != null)
            {
                // The revert happens only when all seven range sliders are at least 0.001 away
                // from zero. If even one is at 0, for example Midtones with the other six
                // non-zero, the current effect is not reverted. The settings are still built below
                // either way.
                if (Math.Abs(this.ShadowsSlider.Value) > 0.001)
                {
                    if (Math.Abs(this.LightShadowsSlider.Value) > 0.001)
                    {
                        if (Math.Abs(this.DarkMidtonesSlider.Value) > 0.001)
                        {
                            if (Math.Abs(this.MidtonesSlider.Value)
                                > 0.001)
                            {
                                if (Math.Abs(this.LightMidtonesSlider.Value)
                                    > 0.001)
                                {
                                    if (Math.Abs(this.DarkHighlightsSlider.Value)
                                        > 0.001)
                                    {
                                        if (Math.Abs(this.HighlightsSlider.Value)
                                            > 0.001)
                                        {
                                            ServiceManager.Resolve<IEffectsHistoryService>().RevertCurrentEffect();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The settings object is created with only the apply option, and each range is
                // then added separately.
                var eventArg = new CumulativeRangeBrightnesSettings(CurrentOptions);

                // Ranges are added only when the truncated value is non-zero. This threshold
                // differs from the 0.001 test above: a slider at 0.5 passes that test but
                // truncates to 0 and is not added.
                if ((int)this.HighlightsSlider.Value != 0)
                {
                    // Values are added from Highlights down to Shadows, the reverse of the order
                    // in which the revert condition checks them.
                    eventArg.AddValue(
                        (int)this.HighlightsSlider.Value,
                        SelectedSpectrum.HighLights);
                }

                if ((int)this.DarkHighlightsSlider.Value != 0)
                {
                    eventArg.AddValue(
                        (int)this.DarkHighlightsSlider.Value,
                        SelectedSpectrum.DarkHighLights);
                }

                if ((int)this.LightMidtonesSlider.Value != 0)
                {
                    eventArg.AddValue(
                        (int)this.LightMidtonesSlider.Value,
                        SelectedSpectrum.LightMidtones);
                }

                if ((int)this.MidtonesSlider.Value != 0)
                {
                    eventArg.AddValue(
                        (int)this.MidtonesSlider.Value,
                        SelectedSpectrum.Midtones);
                }

                if ((int)this.DarkMidtonesSlider.Value != 0)
                {
                    eventArg.AddValue(
                        (int)this.DarkMidtonesSlider.Value,
                        SelectedSpectrum.DarkMidtones);
                }

                if ((int)this.LightShadowsSlider.Value != 0)
                {
                    eventArg.AddValue(
                        (int)this.LightShadowsSlider.Value,
                        SelectedSpectrum.LightShadows);
                }

                if ((int)this.ShadowsSlider.Value != 0)
                {
                    eventArg.AddValue(
                        (int)this.ShadowsSlider.Value,
                        SelectedSpectrum.Shadows);
                }

                // If every slider truncates to zero, the returned settings carry the apply option
                // and no range values.
                return eventArg;
            }

            // Returns null when there is no current effect, matching CreateBrightnessSettings.
            return null;
        }
        #endregion
    }
}
