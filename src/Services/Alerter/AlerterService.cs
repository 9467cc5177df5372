/*
 * Shows modal alert windows and turns each window's nullable dialog result, together with the
 * CancelSelected flag, into a MessageBoxResult that fits the requested buttons. CancelSelected is
 * cleared just before each window opens, so only a value set while that dialog is open can turn
 * the result into Cancel.
 */
using System.Windows;
using MPO_Editor.Model.StereoImages;
using MPO_Editor.Services.ServiceManager;
using MPO_Editor.Utils.Alerter;

namespace MPO_Editor.Services.Alerter
{
    public class AlerterService : IAlerterService, IService
    {
        public AlerterService()
        {

        }

        private bool _cancelSelected;

        public bool CancelSelected
        {
            get { return _cancelSelected; }
            set { _cancelSelected = value; }
        }

        /// <summary>
        /// With OK alone the answer is OK even if the window closed without a choice. OKCancel and
        /// YesNoCancel give Cancel for a null result or a set CancelSelected. YesNo has no Cancel,
        /// so null and false both give No.
        /// </summary>
        public MessageBoxResult ShowAlert(string message, string caption="", MessageBoxButton buttons= MessageBoxButton.OK, bool useInfoIcon = false, StereoImage bgImg=null)
        {
            CancelSelected = false;
            var alerterBox = new MPO_Editor.Utils.Alerter.Alerter(message, caption, buttons, useInfoIcon,bgImg);

            var res = alerterBox.ShowDialog();

            switch (buttons)
            {
                case MessageBoxButton.OK:
                    return MessageBoxResult.OK;
                case MessageBoxButton.OKCancel:
                    if(!res.HasValue || CancelSelected)
                        return MessageBoxResult.Cancel;
                    return MessageBoxResult.OK;
                case MessageBoxButton.YesNo:
                    if (res == true)
                        return MessageBoxResult.Yes;
                    return MessageBoxResult.No;
                case MessageBoxButton.YesNoCancel:
                    if (!res.HasValue || CancelSelected)
                        return MessageBoxResult.Cancel;
                    if (res == true)
                        return MessageBoxResult.Yes;
                    return MessageBoxResult.No;
                // Any other button value falls back to Cancel.
                default:
                    return MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// The same Alerter window: it has no icon of its own for the image, only the info icon.
        /// </summary>
        public MessageBoxResult ShowAlert(string message, string caption, MessageBoxButton buttons, bool useInfoIcon, MessageBoxImage image)
        {
            // The cast picks the StereoImage overload and passes no background image; the image
            // argument is not used.
            return ShowAlert(message, caption, buttons, useInfoIcon, (StereoImage)null);
        }

        /// <summary>
        /// Maps like YesNoCancel: null or CancelSelected gives Cancel, true gives Yes, false gives
        /// No.
        /// </summary>
        public MessageBoxResult ShowSaveAlert(StereoImage imgToSave, string message, string caption="")
        {
            CancelSelected = false;
            var alerterBox = new SaveAlerter(message, caption,imgToSave);

            var res = alerterBox.ShowDialog();
            if (!res.HasValue || CancelSelected)
                return MessageBoxResult.Cancel;
            if (res == true)
                return MessageBoxResult.Yes;
            return MessageBoxResult.No;
             
        }
    }
}
