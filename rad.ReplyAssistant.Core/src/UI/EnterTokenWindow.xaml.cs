/*
 * Collects a licence token and a name, checks them on a pool thread and then either shows the days
 * remaining or an error box. Typing in either box enables Next only while both boxes hold text.
 * Next disables the window, shows the busy indicator and queues the check. The result is posted
 * back to the UI thread, where AfterValidate re-enables the window and branches on the returned
 * state. Every handler reports any exception through ExceptionReporter and then rethrows it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Telerik.Windows.Controls;
using Licensing;
using rad.ReplyAssistant.Core.Localization;

namespace rad.ReplyAssistant.Core.UI
{
    public partial class EnterTokenWindow : Window
    {
        public EnterTokenWindow()
        {
            this.InitializeComponent();
            
            // Bindings in the XAML resolve against the window's own members.
            this.DataContext = this;
        }
        
        private void AfterValidate(StateKind tokenState)
        {
            // Declared outside the try so the catch can pass it to the report; it is still 0 if
            // the failure happens before VerifyToken.
            int daysLeft = 0;
            try
            {
                // This undoes what Validate set before queueing the check, and it runs first so
                // the window is usable again in every branch.
                this.IsEnabled = true;
                BusyIndicator.IsBusy = false;

                switch (tokenState)
                {
                    // The answers of CheckLicenseStatus: only a full licence of this product is
                    // registered (RegisterToken keeps no other).
                    case StateKind.Sp500Direct:
                        // The days shown come from verifying the same text afterwards.
                        LicenseManager2.RegisterToken(TokenTextBox.Text);
                        daysLeft = LicenseManager2.VerifyToken(TokenTextBox.Text);

                        // The placeholder takes the verified count, so 30 days left puts "30"
                        // where "{days}" was.
                        NotesTextBlock.Text = Localizer.Get("UI_EnterToken_YouHave").Replace(@"{days}", daysLeft.ToString());
                        // Switches LayoutRoot to the Step2 visual state, so this branch is the
                        // only one that leaves the first step.
                        this.GotoStep("Step2");
                        break;
                    case StateKind.WrongLicense:
                        this.ShowInvalidTokenMessageBox(Localizer.Get("UI_EnterToken_InvalidTokenReason_Invalid"));
                        break;
                    case StateKind.Sp500Direct05:
                        // This product, but not a full licence.
                        this.ShowInvalidTokenMessageBox(Localizer.Get("UI_EnterToken_InvalidTokenReason_Expired"));
                        break;
                    case StateKind.NoLicense:
                        // The check itself failed (no answer, or a failure on the way).
                        this.ShowInvalidTokenMessageBox(Localizer.Get("UI_EnterToken_InvalidTokenReason_UnableToConnectToServer"));
                        break;
                    default:
                        // Any StateKind not listed above gets the same message as WrongLicense.
                        this.ShowInvalidTokenMessageBox(Localizer.Get("UI_EnterToken_InvalidTokenReason_Invalid"));
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported and then rethrown on the UI thread, where the
                // dispatcher delivered this call.
                ExceptionReporter.ReportException(ex, this, tokenState, daysLeft);
                throw;
            }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        private void FinishButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        private void GotoStep(string step)
        {
            try
            {
                // Passing true lets any transitions defined for the state animate.
                bool isStateChanged = VisualStateManager.GoToElementState(this.LayoutRoot, step, true);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportLoadException(ex, this, step);
                throw;
            }
        }

        private void NameTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Both text boxes route here, so Next always reflects the two fields together.
                this.UpdateVisualState();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        private void NextButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Validate();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the failure report gets whatever value was set before
            // the exception.
            string versionString = null;
            try
            {
                versionString = "v";
                VersionTextBlock.Text = string.Format("v{0}", Tools.AssemblyBuildInfo.GetBuildInfo(typeof(EnterTokenWindow)).BuildVersion);
                
                // The placeholder gets the major number followed by versionString, so a major of 3
                // yields "3v".
                HeaderTextBlock.Text =
                    Localizer.Get("UI_EnterToken_HeaderTextBlock_Text")
                    .Replace(@"{productName}", Tools.AssemblyBuildInfo.GetBuildInfo(typeof(EnterTokenWindow)).BuildVersion.Major + versionString);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportSubscriptionFailure(ex, this, sender, e, versionString);
                throw;
            }
        }

        private void OrderButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the purchase address to the shell to open, then closes this window.
                System.Diagnostics.Process.Start(Constants.Url_Purchase.ToString());
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        private void PasteButton_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                string text = null;
                // Any exception from clipboard access is swallowed here, leaving the box
                // unchanged, so the outer catch sees only other failures.
                try
                {
                    // Clipboard content that is not text leaves the box as it was. Setting Text
                    // raises TextChanged, which updates Next.
                    if (Clipboard.ContainsText())
                    {
                        text = Clipboard.GetText();
                        this.TokenTextBox.Text = text;
                    }
                }
                catch
                {
                    // Failing silently is fine I think.
                }
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportHandlerFailure(ex, this, sender, e);
                throw;
            }
        }

        private void ShowInvalidTokenMessageBox(string errorReason)
        {
            try
            {
                // The localized reason passed in by AfterValidate replaces "{errorReason}" in the
                // message.
                string messageBoxString =
                    Localizer.Get("UI_EnterToken_InvalidTokenMessageBox_Text")
                    .Replace(@"{errorReason}", errorReason);

                // The box is modal and offers only OK, so this call returns once the user closes
                // it.
                MessageBoxResult result =
                    MessageBox.Show(
                        messageBoxString,
                        AddinGlobals.ADDIN_NAME,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportHandlerFailure(ex, this, errorReason);
                throw;
            }
        }

        private void TokenTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                this.UpdateVisualState();
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportEventException(ex, this, sender, e);
                throw;
            }
        }

        private void UpdateVisualState()
        {
            try
            {
                // IsNullOrEmpty is used, so a box holding only spaces still counts as filled.
                this.NextButton.IsEnabled =
                    !String.IsNullOrEmpty(this.TokenTextBox.Text) &&
                    !String.IsNullOrEmpty(this.NameTextBox.Text);
            }
            catch (Exception ex)
            {
                ExceptionReporter.ReportDisposeFailure(ex, this);
                throw;
            }
        }

        private void Validate()
        {
            try
            {
                // With the whole window disabled, Next cannot be clicked again while a check is
                // pending; AfterValidate re-enables it.
                this.IsEnabled = false;
                BusyIndicator.IsBusy = true;

                // The text is read here on the UI thread, because the pool thread must not touch
                // the controls.
                string token = TokenTextBox.Text;
                string name = NameTextBox.Text;

                System.Threading.ThreadPool.QueueUserWorkItem(
                    delegate(object state)
                    {
                        System.Random random = new Random();
                        // Next's upper bound is exclusive, so the pause lasts from 1345 to 2672
                        // ms.
                        System.Threading.Thread.Sleep(random.Next(1345, 2673));

                        // This blocking call runs on the pool thread, so the UI keeps responding
                        // and the busy indicator can animate.
                        StateKind tokenState = LicenseManager2.CheckLicenseStatus(token, name);

                        // BeginInvoke posts AfterValidate to the UI thread, which it needs because
                        // it changes controls and shows message boxes.
                        this.Dispatcher.BeginInvoke(new Action(delegate()
                        {
                            this.AfterValidate(tokenState);
                        }));
                    });
            }
            catch (Exception ex)
            {
                // Only failures raised before or while queueing reach this catch, because the
                // delegate runs later on another thread.
                ExceptionReporter.ReportDisposeFailure(ex, this);
                throw;
            }
        }
    }
}
