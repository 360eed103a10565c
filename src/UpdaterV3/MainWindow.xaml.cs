/*
 * Runs the updater window and the code behind it. fileDataCount is the window's DataContext, and
 * the check and update runs go through MainController. Whenever StageManager reports a new
 * ProgramStage, the window shows, hides, enables or disables its paired ru and en controls. A
 * check run resets the counters and the three file wrappers, starts verification and hands every
 * shared helper to Checker. An update run passes the same failed-file wrapper and counters to
 * Updater. Cancel stops the shared verification object and moves to Fail, which also deletes the
 * version file. Other handlers open fixed addresses, start an executable, move, minimise or close
 * the window, and choose Config.DefaultFile.
 */
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UpdaterV3.Model;
using UpdaterV3.Controller;
using UpdaterV3;

namespace UpdaterV3
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Every helper is created once per window and reused for every run, so anything they hold
        /// survives from one run to the next unless Button_Check or BTN_Clear_Stage clears it.
        /// </summary>
        private readonly MainController mainController = new MainController();
        private readonly Logger logger = new Logger(null);
        private readonly FileDownloader fileDownloader = new FileDownloader();
        private readonly FileDataWrapper fileDataWrapper = new FileDataWrapper();
        private readonly XmlDataParser xmlDataParser = new XmlDataParser();
        private readonly PatchFileGetData patchFileGetData = new PatchFileGetData();
        private readonly FileDataSeccusWrapper fileDataSeccusWrapper = new FileDataSeccusWrapper();
        private readonly FileDataFailWrapper fileDataFailWrapper = new FileDataFailWrapper();
        private readonly FileHashCalculator fileHashCalculator = new FileHashCalculator();
        private readonly CheckVersion checkVersion = new CheckVersion();
        private readonly VerifyFiles verefyFiles = new VerifyFiles();
        /// <summary>
        /// Bindings in the window resolve against this instance because the constructor makes it
        /// the DataContext; Checker and Updater receive the same object.
        /// </summary>
        private readonly FileDataCount fileDataCount = new FileDataCount();
        /// <summary>
        /// This capitalised instance is the one started by Button_Check and Button_Updater, handed
        /// to Checker and Updater and cancelled by btn_cancel_Click. The lower-case field below is
        /// a separate object that nothing uses.
        /// </summary>
        private readonly VerificationControl VerificationControl = new VerificationControl();
        /// <summary>
        /// The constructor subscribes OnStageChanged to this instance's StageChanged, and Checker
        /// and Updater receive this same instance, so SetStage calls made with it update the
        /// window.
        /// </summary>
        private readonly StageManager stageManager = new StageManager();
        private VerificationControl verificationControl = new VerificationControl();

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public MainWindow()
        {
            this.DataContext = fileDataCount;
            InitializeComponent();
            // The handler reads and writes named controls, so it is attached after
            // InitializeComponent has created them; no stage is set here, so the first layout
            // comes from the XAML until SetStage is first called.
            stageManager.StageChanged += OnStageChanged;
        }
        /// <summary>
        /// Each case sets the ru and en copies of a control together. Any control a case does not
        /// touch keeps what the previous stage left it with, so the layout on screen depends on the
        /// order in which stages arrive. A stage value without a case changes nothing.
        /// </summary>
        private void OnStageChanged(object sender, ProgramStage e)
        {
            switch (e)
            {
                // Resets to the idle layout: check buttons, FAQ labels and full-check boxes shown
                // and enabled, while play, update, cancel, success and clear controls are hidden.
                // The progress bar, current-file row and error labels are left as they were.
                case ProgramStage.Start:
                    btn_play_ru.Visibility = Visibility.Hidden;
                    btn_check_ru.Visibility = Visibility.Visible;
                    btn_check_ru.IsEnabled = true;
                    btn_update_ru.Visibility = Visibility.Hidden;
                    label_seccussed_ru.Visibility = Visibility.Hidden;
                    label_faq_ru.Visibility = Visibility.Visible;
                    label_clear_stage_ru.Visibility = Visibility.Hidden;
                    checkbox_fullcheck_ru.Visibility = Visibility.Visible;
                    checkbox_fullcheck_ru.IsEnabled = true;
                    btn_play_en.Visibility = Visibility.Hidden;
                    btn_check_en.Visibility = Visibility.Visible;
                    btn_check_en.IsEnabled = true;
                    btn_update_en.Visibility = Visibility.Hidden;
                    label_seccussed_en.Visibility = Visibility.Hidden;
                    label_faq_en.Visibility = Visibility.Visible;
                    label_clear_stage_en.Visibility = Visibility.Hidden;
                    checkbox_fullcheck_en.Visibility = Visibility.Visible;
                    checkbox_fullcheck_en.IsEnabled = true;
                    btn_cancel_ru.Visibility = Visibility.Hidden;
                    btn_cancel_en.Visibility = Visibility.Hidden;
                    break;
                // The check buttons are shown again so the user can retry. Play and update are
                // hidden, the progress and counter rows are hidden, and the error labels replace
                // the FAQ labels.
                case ProgramStage.Fail:
                    btn_check_ru.IsEnabled = true;
                    btn_check_ru.Visibility = Visibility.Visible;
                    btn_play_ru.IsEnabled = false;
                    btn_play_ru.Visibility = Visibility.Hidden;
                    btn_update_ru.IsEnabled = false;
                    btn_update_ru.Visibility = Visibility.Hidden;
                    btn_check_en.IsEnabled = true;
                    btn_check_en.Visibility = Visibility.Visible;
                    btn_play_en.IsEnabled = false;
                    btn_play_en.Visibility = Visibility.Hidden;
                    btn_update_en.IsEnabled = false;
                    btn_update_en.Visibility = Visibility.Hidden;
                    label_filesfromupdate_ru.Visibility = Visibility.Hidden;
                    textblock_filesfromupdate_ru.Visibility = Visibility.Hidden;
                    label_filesfromupdate_en.Visibility = Visibility.Hidden;
                    textblock_filesfromupdate_en.Visibility = Visibility.Hidden;
                    // A non-null name keeps the current-file row visible after a failure. That
                    // includes the empty string that Button_Check and BTN_Clear_Stage assign. Only
                    // null, the field's default before any reset, hides the row.
                    if (fileDataCount.CheckFileName != null)
                    {
                        label_current_file_ru.Visibility = Visibility.Visible;
                        label_current_file_en.Visibility = Visibility.Visible;
                        textblock_current_file.Visibility = Visibility.Visible;
                        textblock_current_file_en.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        label_current_file_ru.Visibility = Visibility.Hidden;
                        label_current_file_en.Visibility = Visibility.Hidden;
                        textblock_current_file.Visibility = Visibility.Hidden;
                        textblock_current_file_en.Visibility = Visibility.Hidden;
                    }
                    checkbox_fullcheck_ru.IsEnabled = true;
                    checkbox_fullcheck_en.IsEnabled = true;
                    mask_progresbar.Visibility = Visibility.Hidden;
                    TotalProgress.Visibility = Visibility.Hidden;
                    label_checkedfiles_ru.Visibility = Visibility.Hidden;
                    textblock_checkedfiles_ru.Visibility = Visibility.Hidden;
                    label_checkedfiles_en.Visibility = Visibility.Hidden;
                    textblock_checkedfiles_en.Visibility = Visibility.Hidden;
                    label_faq_ru.Visibility = Visibility.Hidden;
                    label_faq_en.Visibility = Visibility.Hidden;
                    label_error_ru.Visibility = Visibility.Visible;
                    label_error_en.Visibility = Visibility.Visible;
                    // The version file in Config.WorkingDirectory is removed both here and in
                    // BTN_Clear_Stage, so a failed or cleared run leaves no version file behind
                    // for the next check.
                    string versionFilePath = Path.Combine(Config.WorkingDirectory, Config.VersionFileName);
                    if (File.Exists(versionFilePath))
                    {
                        File.Delete(versionFilePath);
                    }
                    btn_cancel_ru.Visibility = Visibility.Hidden;
                    btn_cancel_en.Visibility = Visibility.Hidden;
                    break;
                // While the version is being checked, only the check buttons and full-check boxes
                // are disabled. This stops a second run or a change of Config.DefaultFile, and
                // CheckVersionSeccus re-enables them.
                case ProgramStage.CheckVersion:
                    btn_check_ru.IsEnabled = false;
                    checkbox_fullcheck_ru.IsEnabled = false;
                    btn_check_en.IsEnabled = false;
                    checkbox_fullcheck_en.IsEnabled = false;
                    break;
                case ProgramStage.CheckVersionSeccus:
                    btn_check_ru.IsEnabled = true;
                    checkbox_fullcheck_ru.IsEnabled = true;
                    btn_check_en.IsEnabled = true;
                    checkbox_fullcheck_en.IsEnabled = true;
                    break;
                // Shows the progress bar, the current-file and checked-files rows and the cancel
                // buttons. The check buttons and full-check boxes are disabled for the length of
                // the check.
                case ProgramStage.Check:
                    checkbox_fullcheck_ru.IsEnabled = false;
                    checkbox_fullcheck_en.IsEnabled = false;
                    label_faq_en.Visibility = Visibility.Hidden;
                    label_faq_ru.Visibility = Visibility.Hidden;
                    mask_progresbar.Visibility = Visibility.Visible;
                    TotalProgress.Visibility = Visibility.Visible;
                    label_current_file_ru.Visibility = Visibility.Visible;
                    label_current_file_en.Visibility = Visibility.Visible;
                    textblock_current_file.Visibility = Visibility.Visible;
                    textblock_current_file_en.Visibility = Visibility.Visible;
                    label_checkedfiles_ru.Visibility = Visibility.Visible;
                    textblock_checkedfiles_ru.Visibility = Visibility.Visible;
                    label_checkedfiles_en.Visibility = Visibility.Visible;
                    textblock_checkedfiles_en.Visibility = Visibility.Visible;
                    btn_check_ru.IsEnabled = false;
                    btn_check_en.IsEnabled = false;
                    label_error_ru.Visibility = Visibility.Hidden;
                    label_error_en.Visibility = Visibility.Hidden;
                    btn_cancel_ru.Visibility = Visibility.Visible;
                    btn_cancel_en.Visibility = Visibility.Visible;
                    break;
                // Replaces the check button with the update button and the checked-files row with
                // the files-to-update row. The check buttons are enabled while hidden, so they
                // work as soon as Start or Fail shows them again.
                case ProgramStage.CheckSeccus:
                    checkbox_fullcheck_ru.IsEnabled = false;
                    label_checkedfiles_ru.Visibility = Visibility.Hidden;
                    textblock_checkedfiles_ru.Visibility = Visibility.Hidden;
                    checkbox_fullcheck_en.IsEnabled = false;
                    label_checkedfiles_en.Visibility = Visibility.Hidden;
                    textblock_checkedfiles_en.Visibility = Visibility.Hidden;
                    label_current_file_ru.Visibility = Visibility.Hidden;
                    label_current_file_en.Visibility = Visibility.Hidden;
                    textblock_current_file.Visibility = Visibility.Hidden;
                    textblock_current_file_en.Visibility = Visibility.Hidden;
                    label_filesfromupdate_ru.Visibility = Visibility.Visible;
                    textblock_filesfromupdate_ru.Visibility = Visibility.Visible;
                    label_filesfromupdate_en.Visibility = Visibility.Visible;
                    textblock_filesfromupdate_en.Visibility = Visibility.Visible;
                    btn_check_ru.IsEnabled = true;
                    btn_check_ru.Visibility = Visibility.Hidden;
                    btn_check_en.IsEnabled = true;
                    btn_check_en.Visibility = Visibility.Hidden;
                    btn_update_ru.Visibility = Visibility.Visible;
                    btn_update_ru.IsEnabled = true;
                    btn_update_en.Visibility = Visibility.Visible;
                    btn_update_en.IsEnabled = true;
                    label_error_ru.Visibility = Visibility.Hidden;
                    label_error_en.Visibility = Visibility.Hidden;
                    btn_cancel_ru.Visibility = Visibility.Hidden;
                    btn_cancel_en.Visibility = Visibility.Hidden;
                    break;
                // The update button is disabled rather than hidden, which stops a second Updater
                // call while this one runs. Cancel stays available.
                case ProgramStage.Update:
                    btn_update_ru.IsEnabled = false;
                    checkbox_fullcheck_ru.IsEnabled = false;
                    btn_update_en.IsEnabled = false;
                    checkbox_fullcheck_en.IsEnabled = false;
                    label_current_file_ru.Visibility = Visibility.Visible;
                    label_current_file_en.Visibility = Visibility.Visible;
                    textblock_current_file.Visibility = Visibility.Visible;
                    textblock_current_file_en.Visibility = Visibility.Visible;
                    btn_check_ru.Visibility = Visibility.Hidden;
                    btn_check_en.Visibility = Visibility.Hidden;
                    label_error_ru.Visibility = Visibility.Hidden;
                    label_error_en.Visibility = Visibility.Hidden;
                    btn_cancel_ru.Visibility = Visibility.Visible;
                    btn_cancel_en.Visibility = Visibility.Visible;
                    break;
                // The progress bar, the files-to-update row and the cancel buttons keep the state
                // Update left them in until a later stage changes them.
                case ProgramStage.UpdateSeccus:
                    checkbox_fullcheck_ru.IsEnabled = false;
                    btn_update_ru.Visibility = Visibility.Hidden;
                    checkbox_fullcheck_en.IsEnabled = false;
                    btn_update_en.Visibility = Visibility.Hidden;
                    label_current_file_en.Visibility = Visibility.Hidden;
                    label_current_file_ru.Visibility = Visibility.Hidden;
                    textblock_current_file.Visibility = Visibility.Hidden;
                    textblock_current_file_en.Visibility = Visibility.Hidden;
                    label_error_ru.Visibility = Visibility.Hidden;
                    label_error_en.Visibility = Visibility.Hidden;
                    break;
                // Leaves only the success labels, the clear-stage labels and the enabled play
                // buttons visible. Full-check boxes, check and update buttons, progress and every
                // counter row are hidden.
                case ProgramStage.Success:
                    checkbox_fullcheck_ru.Visibility = Visibility.Hidden;
                    checkbox_fullcheck_en.Visibility = Visibility.Hidden;
                    label_clear_stage_ru.Visibility = Visibility.Visible;
                    label_clear_stage_en.Visibility = Visibility.Visible;
                    label_checkedfiles_ru.Visibility = Visibility.Hidden;
                    textblock_checkedfiles_ru.Visibility = Visibility.Hidden;
                    label_checkedfiles_en.Visibility = Visibility.Hidden;
                    textblock_checkedfiles_en.Visibility = Visibility.Hidden;
                    mask_progresbar.Visibility = Visibility.Hidden;
                    TotalProgress.Visibility = Visibility.Hidden;
                    label_current_file_ru.Visibility = Visibility.Hidden;
                    label_current_file_en.Visibility = Visibility.Hidden;
                    textblock_current_file.Visibility = Visibility.Hidden;
                    textblock_current_file_en.Visibility = Visibility.Hidden;
                    label_filesfromupdate_ru.Visibility = Visibility.Hidden;
                    textblock_filesfromupdate_ru.Visibility = Visibility.Hidden;
                    label_filesfromupdate_en.Visibility = Visibility.Hidden;
                    textblock_filesfromupdate_en.Visibility = Visibility.Hidden;
                    label_error_ru.Visibility = Visibility.Hidden;
                    label_error_en.Visibility = Visibility.Hidden;
                    label_seccussed_ru.Visibility = Visibility.Visible;
                    label_seccussed_en.Visibility = Visibility.Visible;
                    btn_update_en.Visibility = Visibility.Hidden;
                    btn_update_ru.Visibility = Visibility.Hidden;
                    btn_check_en.Visibility = Visibility.Hidden;
                    btn_check_ru.Visibility = Visibility.Hidden;
                    btn_play_ru.IsEnabled = true;
                    btn_play_ru.Visibility = Visibility.Visible;
                    btn_play_en.IsEnabled = true;
                    btn_play_en.Visibility = Visibility.Visible;
                    btn_cancel_ru.Visibility = Visibility.Hidden;
                    btn_cancel_en.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Start is set first to restore the idle layout. Then the counters and all three file
        /// wrappers are emptied, so totals from an earlier run are not added to this one.
        /// CheckFileName becomes an empty string rather than null, which keeps the current-file row
        /// visible if this run later fails.
        /// </summary>
        private void Button_Check(object sender, RoutedEventArgs e)
        {
            stageManager.SetStage(ProgramStage.Start);
            fileDataCount.All = 0;
            fileDataCount.Fail = 0;
            fileDataCount.Seccus = 0;
            fileDataCount.Check = 0;
            fileDataCount.CheckedSize = 0;
            fileDataCount.CheckFileName = "";
            fileDataFailWrapper.Files.Clear();
            fileDataSeccusWrapper.Files.Clear();
            fileDataWrapper.Files.Clear();
            // StartVerification is called on the instance Checker receives, before Checker runs,
            // and the cancel button later acts on that same instance.
            VerificationControl.StartVerification();
            mainController.Checker(logger, fileDataWrapper, fileDataFailWrapper, fileDataSeccusWrapper, fileDownloader,
                            fileHashCalculator, verefyFiles, checkVersion, xmlDataParser, patchFileGetData,
                            fileDataCount, VerificationControl, stageManager);
        }
        /// <summary>
        /// Nothing is reset here: Updater works from the failed-file wrapper and the counters the
        /// preceding check left. In OnStageChanged only CheckSeccus shows the update buttons, so
        /// this runs after a completed check.
        /// </summary>
        private void Button_Updater(object sender, RoutedEventArgs e)
        {
            VerificationControl.StartVerification();
            mainController.Updater(logger, fileDataFailWrapper, fileDataCount, fileDownloader, VerificationControl, stageManager);
        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // This cancels the same instance that Checker and Updater receive. Fail halts the
            // Checker's further stages and the Updater's remaining downloads.
            VerificationControl.CancelVerification();
            stageManager.SetStage(ProgramStage.Fail);
        }
        /// <summary>
        /// Starts l2.exe inside the lang subfolder of the current directory, using that folder as
        /// the working directory, and then shuts the application down. If the existence check
        /// fails, nothing happens and the window stays open.
        /// </summary>
        private void btn_play_Click(object sender, RoutedEventArgs e)
        {
            string lang;

            if (Ru.Visibility == Visibility.Visible)
            {
                lang = "system";
            }
            else
            {
                lang = "system";
            }

            if (File.Exists(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "/" + lang + "/L2.exe"))
            {
                string directory = Directory.GetCurrentDirectory();
                Process.Start(new ProcessStartInfo { WorkingDirectory = directory + "\\" + lang + "\\", FileName = "l2.exe", UseShellExecute = true });
                // Shutdown is reached only after Process.Start returns; if Process.Start throws,
                // the exception leaves the handler before this line.
                Application.Current.Shutdown();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove may only be called while the left mouse button is pressed, so other buttons
            // are filtered out before it.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not just this window.
            Application.Current.Shutdown();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Minimises the window without stopping any run in progress.
            WindowState = WindowState.Minimized;
        }

        private void BTN_Site_Click(object sender, RoutedEventArgs e)
        {
            // This handler and the five that follow each pass a fixed address to Process.Start and
            // do nothing else.
            Process.Start("https://gameserver.example/");
        }

        private void BTN_Forum_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://forum.gameserver.example/");
        }

        private void BTN_Cabinet_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://gameserver.example/sign-in");
        }

        private void BTN_Donation_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://gameserver.example/donations");
        }

        private void BTN_Telegram_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://gameserver.example/tg-chat");
        }
        private void BTN_Discord_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://gameserver.example/discord");
        }

        /// <summary>
        /// Performs the same reset as Button_Check and deletes the version file like the Fail
        /// stage, but starts no run. Start already enables both check buttons, so the explicit
        /// enabling above it has the same effect.
        /// </summary>
        private void BTN_Clear_Stage(object sender, MouseButtonEventArgs e)
        {
            btn_check_ru.IsEnabled = true;
            btn_check_en.IsEnabled = true;
            stageManager.SetStage(ProgramStage.Start);
            fileDataCount.All = 0;
            fileDataCount.Fail = 0;
            fileDataCount.Seccus = 0;
            fileDataCount.Check = 0;
            fileDataCount.CheckedSize = 0;
            fileDataCount.CheckFileName = "";
            fileDataFailWrapper.Files.Clear();
            fileDataSeccusWrapper.Files.Clear();
            fileDataWrapper.Files.Clear();
            string versionFilePath = Path.Combine(Config.WorkingDirectory, Config.VersionFileName);
            if (File.Exists(versionFilePath))
            {
                File.Delete(versionFilePath);
            }
        }
        private void checkbox_fullcheck_Checked(object sender, RoutedEventArgs e)
        {
            // The choice is stored in the static Config and stays there until the box changes.
            // Both boxes are disabled during CheckVersion, Check, CheckSeccus, Update and
            // UpdateSeccus, so a run cannot change it.
            Config.DefaultFile = Config.FileFull;
        }
        private void checkbox_fullcheck_Unchecked(object sender, RoutedEventArgs e)
        {
            Config.DefaultFile = Config.FilePath;
        }

        private void Button_Ru_Click(object sender, RoutedEventArgs e)
        {
            // Shows Ru and hides En; Button_En_Click does the reverse, so exactly one of them is
            // visible after either click. btn_play_Click checks Ru's visibility.
            Ru.Visibility = Visibility.Visible;
            En.Visibility = Visibility.Hidden;
        }

        private void Button_En_Click(object sender, RoutedEventArgs e)
        {
            En.Visibility = Visibility.Visible;
            Ru.Visibility = Visibility.Hidden;
        }
    }
}
