/*
 * Collects a bug or feedback report from a form, checks that a description was entered, then mails
 * the report through an SMTP client with fixed credentials while a loading overlay is shown. Bound
 * properties hold the form's input, and CreateSubjectAndBody turns them into the mail's subject
 * and body when SendCommand runs. A successful send closes the view. On failure the exception is
 * caught, the overlay is stopped and an error alert is shown, leaving the form open with its
 * input.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MPO_Editor.Services.Alerter;
using MPO_Editor.Services.Loading;
using MPO_Editor.Services.ServiceManager;
using System;
using System.Net;
using System.Net.Mail;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace MPO_Editor.ViewModels.BugReport
{
    public class BugReportViewModel : BaseViewModel
    {
        private string subject;
        private ReportType reportType;
        private string description;
        private string from;
        private BugType bugType;
        private bool addSenderAdress;
        private bool useCriticalFlag;

        /// <summary>
        /// Clears From before the base setup; because from starts out null, the empty string counts
        /// as a change and notifies the bound field.
        /// </summary>
        public void Init(Func<MouseEventArgs, Point> getCursorPositionFunc, Action<Point> mouseMoveAction)
        {
            From = "";
            InitBaseViewModel(getCursorPositionFunc, mouseMoveAction);
        }

        public string Subject
        {
            get
            {
                return subject;
            }
            // Notifies only on an actual change, a pattern every property below repeats, so
            // reassigning the same value raises nothing.
            set
            {
                if (subject != value)
                {
                    subject = value;
                    RaisePropertyChanged(nameof(Subject));
                }
            }
        }

        /// <summary>
        /// Only ReportType.Bug puts BugType into the mail subject; other report types ignore
        /// BugType.
        /// </summary>
        public ReportType ReportType
        {
            get
            {
                return reportType;
            }
            set
            {
                if (reportType != value)
                {
                    reportType = value;
                    RaisePropertyChanged(nameof(ReportType));
                }
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    RaisePropertyChanged(nameof(Description));
                }
            }
        }

        public string From
        {
            get
            {
                return from;
            }
            set
            {
                if (from != value)
                {
                    from = value;
                    RaisePropertyChanged(nameof(From));
                }
            }
        }

        public BugType BugType
        {
            get
            {
                return bugType;
            }
            set
            {
                if (bugType != value)
                {
                    bugType = value;
                    RaisePropertyChanged(nameof(BugType));
                }
            }
        }

        /// <summary>
        /// Gates the mailto line: From is written into the body only when this is true and From is
        /// non-empty.
        /// </summary>
        public bool AddSenderAdress
        {
            get
            {
                return addSenderAdress;
            }
            set
            {
                if (addSenderAdress != value)
                {
                    addSenderAdress = value;
                    RaisePropertyChanged(nameof(AddSenderAdress));
                }
            }
        }

        public bool UseCriticalFlag
        {
            get
            {
                return useCriticalFlag;
            }
            set
            {
                if (useCriticalFlag != value)
                {
                    useCriticalFlag = value;
                    RaisePropertyChanged(nameof(UseCriticalFlag));
                }
            }
        }

        /// <summary>
        /// Builds the subject as tag, optional bug type, text and optional flag. ReportType.Bug
        /// with Subject "Crash" and the flag set gives "[Bug] &lt;BugType name&gt;: Crash [CRITICAL
        /// FLAG]", while a non-bug report with no subject gives "[&lt;ReportType name&gt;] No
        /// Subject".
        /// </summary>
        private void CreateSubjectAndBody(MailMessage mail)
        {
            StringBuilder subject = new StringBuilder();
            subject.Append($"[{ReportType}]");
            if (ReportType == ReportType.Bug) subject.Append($" {BugType}:");
            subject.Append(" "); //space
            subject.Append(!string.IsNullOrEmpty(Subject) ? Subject : "No Subject");
            if (UseCriticalFlag) subject.Append(" [CRITICAL FLAG]");
            mail.Subject = subject.ToString();

            StringBuilder body = new StringBuilder();
            body.AppendLine($"AssemblyVersion: {System.DateTime.Now}");
            // Without the opt-in, or with an empty From, the body reads NO SENDER, so an entered
            // address is left out unless the user checked the option.
            if (AddSenderAdress && !string.IsNullOrEmpty(From) && From != "")
            {
                body.AppendLine($"mailto: {From}");
            }
            else body.AppendLine("NO SENDER");
            body.AppendLine(""); //empty line

            if (!string.IsNullOrEmpty(Description))
            {
                body.AppendLine("Description:");
                body.AppendLine(Description);
            }
            mail.Body = body.ToString();
        }



        #region Commands

        /// <summary>
        /// Created on first read and cached, so bindings always get the same command instance.
        /// </summary>
        private ICommand sendCommand;

        public ICommand SendCommand
        {
            get { return sendCommand ?? (sendCommand = new RelayCommand(() =>
            {
                // An empty or null description stops here with an alert; no overlay starts and no
                // mail is built.
                if (String.IsNullOrEmpty(Description))
                {
                    ServiceManager.Resolve<IAlerterService>().ShowAlert("Please provide a description.", "Description is empty.", MessageBoxButton.OK, true, null);
                }
                else
                {
                    try
                    {
                        // The overlay starts before the blocking send and is stopped on both the
                        // success path and the catch path.
                        ServiceManager.Resolve<ILoadingOverlayService>().Start("Sending Email", false);
                        MailMessage mail = new MailMessage();
                        // The password is copied character by character into a SecureString for
                        // the NetworkCredential overload that takes one.
                        SecureString ss = new SecureString();
                        Array.ForEach("<SMTP_PASSWORD>".ToCharArray(), ss.AppendChar);
                        SmtpClient client = new SmtpClient("smtp.office365.com", 25) { EnableSsl = true, UseDefaultCredentials = false };
                        client.Credentials = new NetworkCredential("bugreports@mail.example", ss);
                        mail.From = new MailAddress("bugreports@mail.example");
                        mail.To.Add("bugreports@mail.example");
                        CreateSubjectAndBody(mail);
                        // SmtpClient.Send is synchronous, so this blocks the calling thread until
                        // the server accepts the mail or an exception is thrown.
                        client.Send(mail);
                        ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                        ServiceManager.Resolve<IAlerterService>().ShowAlert("Email has been sent succesfully. Thank You for being part of 3D Photo Suite.", "Success", MessageBoxButton.OK, true, null);
                        // The view closes only after a successful send; on failure the catch keeps
                        // it open with the user's input.
                        OnClosingView();
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.Resolve<ILoadingOverlayService>().Stop();
                        ServiceManager.Resolve<IAlerterService>().ShowAlert("There was a problem when sending the Email. Please make sure you have accent to the internet and that the selected SMTP Server in the Email Setting menu can be accessed.", "Sending Email Error", MessageBoxButton.OK, false, null);
                    }
                }
            })); }
        }

        #endregion
    }
}
