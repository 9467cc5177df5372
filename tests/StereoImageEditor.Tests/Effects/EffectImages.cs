using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using MPO_Editor.Model.Settings;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.Settings;

namespace StereoImageEditor.Tests.Effects
{
    /// <summary>
    /// Builds the effects' inputs from byte arrays: RawStereoImage's constructor needs WPF bitmaps,
    /// so the pair is made uninitialised and filled through its public setters.
    /// </summary>
    internal static class EffectImages
    {
        public static RawImageData Flat(int rows, int columns, byte red, byte green, byte blue)
        {
            var r = new byte[rows * columns];
            var g = new byte[rows * columns];
            var b = new byte[rows * columns];
            for (var i = 0; i < r.Length; i++)
            {
                r[i] = red;
                g[i] = green;
                b[i] = blue;
            }
            return new RawImageData(4, rows, columns, r, g, b);
        }

        /// <summary>
        /// A grey image with the given level at each pixel, row by row.
        /// </summary>
        public static RawImageData Grey(int rows, int columns, byte[] levels)
        {
            return new RawImageData(4, rows, columns, (byte[])levels.Clone(), (byte[])levels.Clone(), (byte[])levels.Clone());
        }

        public static RawStereoImage Pair(RawImageData left, RawImageData right)
        {
            var image = (RawStereoImage)RuntimeHelpers.GetUninitializedObject(typeof(RawStereoImage));
            image.Name = "test";
            image.LeftImageData = left;
            image.RightImageData = right;
            return image;
        }

        /// <summary>
        /// The adjusters report progress unconditionally. Outside RunWorkerAsync the worker raises
        /// ProgressChanged on the reporting thread, so the values are collected as they come.
        /// </summary>
        public static BackgroundWorker Worker(List<int> progress = null)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            if (progress != null)
            {
                worker.ProgressChanged += (s, e) => { lock (progress) { progress.Add(e.ProgressPercentage); } };
            }
            return worker;
        }

        /// <summary>
        /// Registers the settings service as the program does (ViewModelLocator). Its constructor
        /// reads the registry, which this machine lacks, so it is made uninitialised and holds the
        /// defaults it holds when nothing is stored.
        /// </summary>
        public static UserSettings Settings()
        {
            lock (typeof(EffectImages))
            {
                ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
                if (!SimpleIoc.Default.IsRegistered<ISettingsService>())
                {
                    var service = (SettingsService)RuntimeHelpers.GetUninitializedObject(typeof(SettingsService));
                    typeof(SettingsService).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Instance)
                        .SetValue(service, new UserSettings(true));
                    SimpleIoc.Default.Register<ISettingsService>(() => service);
                }
                return SimpleIoc.Default.GetInstance<ISettingsService>().Settings;
            }
        }
    }
}
