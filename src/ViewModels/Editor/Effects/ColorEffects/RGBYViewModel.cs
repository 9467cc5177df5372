/*
 * Exposes the RGBY colour adjustment to the view as commands, while the actual work is done by
 * callbacks the owner passes in. The constructor stores those callbacks and hands the display and
 * reset callbacks to the ColorEffectViewModel base. InitiateRGBYEffectCommand activates the
 * RGBYAdjuster effect before running the init callback, and the four colour commands forward to
 * their callbacks. ApplyRGBYAdjustmentsCommand turns the current applyOptions into cumulative
 * settings and applies them.
 */
using GalaSoft.MvvmLight.Command;
using MPO_Editor.Model.Editor.Effects.ColorEffects;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.Settings.ColorEffects.RGBY;
using MPO_Editor.Services.Effects.EffectsProvider;
using MPO_Editor.Services.ServiceManager;
using System;
using System.Windows.Input;

namespace MPO_Editor.ViewModels.Editor.Effects.ColorEffects
{
    public class RGBYViewModel : ColorEffectViewModel
    {
        #region ctor
        private readonly Action initRGBYAction;
        private readonly Action blueChangedAction;
        private readonly Action greenChangedAction;
        private readonly Action redChangedAction;
        private readonly Action yellowChangedAction;
        /// <summary>
        /// Builds the settings to apply from the given options; only ApplyRGBYAdjustmentsCommand
        /// calls it.
        /// </summary>
        private readonly Func<ApplyOptions, CumulativeRGBYSettings> generateRGBYSettingsFunc;

        public RGBYViewModel(
             Action initRGBYAction,           
             Action<ApplyOptions> displayAction,
             Action blueChangedAction,
             Action greenChangedAction,
             Action redChangedAction,
             Action yellowChangedAction,
             Func<ApplyOptions, CumulativeRGBYSettings> generateRGBYSettingsFunc,
             Action resetRGBYAction)
            : base(displayAction, resetRGBYAction)
        {
            this.initRGBYAction = initRGBYAction;
            this.blueChangedAction = blueChangedAction;
            this.greenChangedAction = greenChangedAction;
            this.redChangedAction = redChangedAction;
            this.yellowChangedAction = yellowChangedAction;
            this.generateRGBYSettingsFunc = generateRGBYSettingsFunc;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Every command is created on first read and cached, so the view binds to one instance per
        /// command.
        /// </summary>
        private ICommand initiateRGBYEffectCommand;
        private ICommand blueChangedCommand;
        private ICommand greenChangedCommand;
        private ICommand redChangedCommand;
        private ICommand yellowChangedCommand;
        private ICommand applyRGBYAdjustmentsCommand;

        public ICommand InitiateRGBYEffectCommand
        {
            get
            {
                // Runs three steps in this order: register RGBYAdjuster as the active effect with
                // the provider, set IsEffectActive, then invoke the owner's init callback.
                return initiateRGBYEffectCommand ?? (initiateRGBYEffectCommand = new RelayCommand(() =>
                {
                    ServiceManager.Resolve<IEffectsProviderService>().ActivateEffect<RGBYAdjuster>();
                    IsEffectActive = true;                   
                    initRGBYAction.Invoke();
                }));
            }
        }       

        public ICommand BlueChangedCommand
        {
            get
            {
                // Wraps the callback directly with no extra logic; RelayCommand rejects a null
                // action, so a null callback fails on the first read of this property rather than
                // in the constructor.
                return blueChangedCommand ?? (blueChangedCommand = new RelayCommand(blueChangedAction));
            }
        }

        public ICommand GreenChangedCommand
        {
            get
            {
                return greenChangedCommand ?? (greenChangedCommand = new RelayCommand(greenChangedAction));
            }
        }

        public ICommand RedChangedCommand
        {
            get
            {
                return redChangedCommand ?? (redChangedCommand = new RelayCommand(redChangedAction));
            }
        }

        public ICommand YellowChangedCommand
        {
            get
            {
                return yellowChangedCommand ?? (yellowChangedCommand = new RelayCommand(yellowChangedAction));
            }
        }

        public ICommand ApplyRGBYAdjustmentsCommand
        {
            get
            {
                return applyRGBYAdjustmentsCommand ?? (applyRGBYAdjustmentsCommand = new RelayCommand(() =>
                {
                    // applyOptions comes from the base class. The settings function sees its value
                    // at execution time, not at binding time, and the result goes to ApplyEffect.
                    ApplyEffect(generateRGBYSettingsFunc(applyOptions));                  
                }));
            }
        }

        #endregion
    }

}
