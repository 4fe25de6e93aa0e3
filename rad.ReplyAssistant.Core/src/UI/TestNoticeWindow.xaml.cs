/*
 * Shows a test-licence notice dialog. On load it fills two text blocks with localized strings,
 * chosen by whether the test period has expired, and sets a progress bar to the days used out of
 * the test length. Either button closes the dialog with a true result; the order button first
 * opens the purchase page and then an activation window.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Licensing;
using rad.ReplyAssistant.Core.Localization;
using rad.ReplyAssistant.Core.UI.Components;


namespace rad.ReplyAssistant.Core.UI
{
    internal sealed partial class TestNoticeWindow
    {

        #region Constructor

        internal TestNoticeWindow()
        {
            InitializeComponent();
            // Binding to the window itself lets XAML bindings resolve against its own members.
            DataContext = this;
        }

        #endregion Constructor


        #region Method UI Event

        private void OkayButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }


        /// <summary>
        /// 라이선스 갱신/구입을 위한 웹 사이트를 기본 브라우저로 연결한다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OrderButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the purchase URL through the shell and returns without waiting for the
            // browser.
            Process.Start( Constants.Url_Purchase.ToString());
            // The order brings a licence key, entered in the activation window before the notice
            // closes; ApplicationManager reads the licence gate again after the notice.
            bool? activated = new EnterTokenWindow().ShowDialog();
            // This runs only after the activation window closes, because ShowDialog blocks, and
            // the notice closes with true whatever that window returned.
            DialogResult = true;
        }

        #endregion Method UI Event


        #region Method

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Both counts are read once and reused for the text and the bar.
            var totalTestDays = LicenseManager2.TestLicenseDays;
            var remainingTestDays = LicenseManager2.TestLicensedRemainingDays;

            if (LicenseManager2.IsTestLicensedDateExpired)
            {
                var locString = LocUtil.CreateKey();
                locString.Key = StringTable.ReadString(87908);
                locString.DefaultValue = StringTable.ReadString(87981);

                // The expired text is formatted with the remaining and total day counts as
                // arguments.
                RemainingDaysTextBlock.Text = LocUtil.GetLocalizedContent(locString, remainingTestDays, totalTestDays);

                var noticeLocString = LocUtil.CreateKey();
                noticeLocString.Key = StringTable.ReadString(88032);
                noticeLocString.DefaultValue = StringTable.ReadString(88264);

                NoticeTextBlock.Text = LocUtil.GetLocalizedContent(noticeLocString);
            }
            else
            {
                // Outside the expired case, the bar uses a fixed ten remaining days instead of the
                // licence's count; with a 30-day test the bar value becomes 30 - 10 = 20.
                remainingTestDays = 10;

                var locString = LocUtil.CreateKey();
                locString.Key = StringTable.ReadString(88446);
                locString.DefaultValue = StringTable.ReadString(88493);

                RemainingDaysTextBlock.Text = LocUtil.GetLocalizedContent(locString);

                var noticeLocString = LocUtil.CreateKey();
                noticeLocString.Key = StringTable.ReadString(88520);
                noticeLocString.DefaultValue = StringTable.ReadString(88760);

                NoticeTextBlock.Text = LocUtil.GetLocalizedContent(noticeLocString);
            }

            RemainingDaysProgressBar.Minimum = ConstantTable.GetDouble(10952);
            RemainingDaysProgressBar.Maximum = totalTestDays;
            // The bar shows days used, so a total of 30 with 5 remaining gives 25.
            RemainingDaysProgressBar.Value = totalTestDays - remainingTestDays;


            // The other branch sets ten, so only the expired branch can reach this with zero days
            // left; the bar then turns red and its value is replaced.
            if (remainingTestDays == 0)
            {
                RemainingDaysProgressBar.Background = new SolidColorBrush(Color.FromRgb(213, 17, 30));
                RemainingDaysProgressBar.Value = ConstantTable.GetDouble(10972);
            }
        }


        #endregion Method

    }
}
