using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Model.Editor.Effects.FilterEffects;
using MPO_Editor.Model.Editor.History;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Effects.EffectsHistory;
using Xunit;

namespace StereoImageEditor.Tests.Repair
{
    /// <summary>
    /// The repair dialog's clone history: each stroke is an entry over the work area, a revert
    /// button takes its entry and the later ones back, and the dialog hears of it first and then
    /// shows the new current image. The images are name-only stand-ins: their bitmaps are WPF's.
    /// </summary>
    public class CloneHistoryTests
    {
        private static StereoImage Image(string name)
        {
            var image = (StereoImage)RuntimeHelpers.GetUninitializedObject(typeof(StereoImage));
            image.ImageName = name;
            return image;
        }

        [Fact]
        public void TheRevertButtonOfAStroke_TakesItAndTheLaterStrokesBack_ThenShowsTheStrokeBefore()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            lock (typeof(CloneHistoryTests))
            {
                if (!SimpleIoc.Default.IsRegistered<ICloneHistoryService>())
                    SimpleIoc.Default.Register<ICloneHistoryService, CloneHistoryService>();
            }
            var history = SimpleIoc.Default.GetInstance<ICloneHistoryService>();
            var calls = new List<string>();
            history.InitializeHistory(Image("work area"),
                (img, options) => calls.Add("show " + img.ImageName + " " + options),
                () => calls.Add("history of " + history.ListAllAppliedEffects().Count));
            history.ApplyOptions = ApplyOptions.LeftOnly;
            history.AddRepair(Image("stroke 1"), RepairType.Clone);
            history.AddRepair(Image("stroke 2"), RepairType.Clone);
            history.AddRepair(Image("stroke 3"), RepairType.Clone);

            var entries = history.ListAllAppliedEffects();
            Assert.Equal(new[] { "work area", "stroke 1", "stroke 2", "stroke 3" }, entries.Select(e => e.AlteredMpoImage.ImageName));

            entries[2].RevertCommand.Execute(null);

            Assert.Equal(new[] { "work area", "stroke 1" }, history.ListAllAppliedEffects().Select(e => e.AlteredMpoImage.ImageName));
            Assert.Equal(new[] { "history of 2", "show stroke 1 LeftOnly" }, calls);
        }

        [Fact]
        public void TheOriginalStays_AndARevertOutsideTheHistoryDoesNothing()
        {
            var history = new CloneHistoryService();
            var calls = 0;
            history.InitializeHistory(Image("earlier"), (img, options) => calls++, () => calls++);
            history.AddRepair(Image("earlier stroke"), RepairType.Clone);
            // A new work area starts a new history.
            history.InitializeHistory(Image("work area"), (img, options) => calls++, () => calls++);
            history.AddRepair(Image("stroke"), RepairType.Clone);

            history.RevertChangesToEffect(5);
            history.RevertChangesToEffect(-1);
            Assert.Equal(0, calls);
            Assert.Equal(2, history.ListAllAppliedEffects().Count);

            // Undo as the dialog does it, twice: the second finds only the original and keeps it.
            history.RevertChangesToEffect(history.ListAllAppliedEffects().Count - 1);
            history.RevertChangesToEffect(history.ListAllAppliedEffects().Count - 1);
            Assert.Equal("work area", history.GetCurrentImage().ImageName);
        }
    }
}
