/*
 * Modal themed message box. ShowDialog(title, description, timerOn, seconds, timerMessage) sets
 * texts and buttons, shows the window modally, and returns OK, Cancel or Yes for restart now once
 * it closes. With the timer on, the Loaded handler starts a one-second DispatcherTimer that counts
 * SecondCounter down and chooses Cancel at zero; the Closing handler stops it. The window reads
 * right to left for the two UI cultures the constructor checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Threading;
using System.Globalization;

namespace GfxUIMetro
{
    /// <summary>
    /// Interaction logic for MetroMessageBox.xaml
    /// </summary>
    public partial class MetroMessageBox : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the five-argument ShowDialog and read by the Loaded and Closing handlers. Opening
        /// the window any other way leaves it false, and no countdown runs.
        /// </summary>
        private bool _timerOn;
        private System.Windows.Threading.DispatcherTimer _timer;
        private int _seconds;
        /// <summary>
        /// Stays MessageBoxResult.None, the enum default, when the window closes without a button,
        /// for example from the title bar.
        /// </summary>
        private MessageBoxResult _mSelectedOption;
        public string SecondCounterFormat;

        public event PropertyChangedEventHandler PropertyChanged;

        public int SecondCounter
        {
            get { return _seconds; }
            set
            {
                // Raises PropertyChanged for bindings on SecondCounter; TimerTick still sets the
                // timer text itself.
                _seconds = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("SecondCounter"));
                }
            }
        }

        public MetroMessageBox()
        {
            InitializeComponent();

            // Get culture info
            CultureInfo userUic = Thread.CurrentThread.CurrentUICulture;

            // If Arabic or Hebrew, set flow direction to Right
            if ((userUic.Name == "ar-SA") || (userUic.Name == "he-IL"))
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else   // For rest of the locales set flow direction to Left
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }

        }

        /// <summary>
        /// Load resource strings for OK and Cancel buttons of MetroMessageBox
        /// </summary>
        private void LoadResourceStrings()
        {
            // The restart choice appears only when Owner is the Power MainWindow with
            // IsActualCABCStateChanged set, so Owner must be assigned before ShowDialog. OK then
            // takes the RestartLater text, and Restart Now becomes the default button for Enter.
            // Otherwise Restart Now is Hidden, which still reserves its space.
            if (Owner is GfxUIMetro.Power.MainWindow && (Owner as GfxUIMetro.Power.MainWindow).IsActualCABCStateChanged)
            {
                btnRestartNow.Visibility = System.Windows.Visibility.Visible;
                btnRestartNow.Content = ServiceLibrary.Utils.LoadResource("RestartNow");
                btnOk.Content = ServiceLibrary.Utils.LoadResource("RestartLater");

                btnRestartNow.IsDefault = true;
                btnOk.IsDefault = false;

            }
            else
            {
                btnRestartNow.Visibility = System.Windows.Visibility.Hidden;
                btnOk.Content = ServiceLibrary.Utils.LoadResource("OK");
            }

            btnCancel.Content = ServiceLibrary.Utils.LoadResource("Cancel");
        }

        private void MetroMessageBoxClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (_timerOn)
                {
                    _timer.Stop();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the Metro styled MessageBox and returns the option the user selected
        /// </summary>
        /// <param name="title"></param>
        /// <param name="description"></param>
        /// <param name="timerOn"></param>
        /// <param name="seconds"></param>
        /// <param name="timerMessage"></param>
        /// <returns></returns>
        public MessageBoxResult ShowDialog(string title, string description, bool timerOn, int seconds, string timerMessage)
        {
            LoadResourceStrings();
            _timerOn = timerOn;
            SecondCounter = seconds;
            SecondCounterFormat = timerMessage;
            // timerMessage is a format string whose {0} receives the seconds. It must not be null,
            // because string.Format throws on a null format.
            if (!string.Empty.Equals(SecondCounterFormat))
            {
                timerTextBlock.Text = string.Format(SecondCounterFormat, SecondCounter.ToString(CultureInfo.CurrentCulture));
            }
                
            if (!_timerOn)
            {
                timerTextBlock.Visibility = Visibility.Collapsed;
            }
            tbTitle.Text = title;
            tbDescription.Text = description;
            // Blocks until the window closes, then returns whatever the last handler stored.
            ShowDialog();
            return _mSelectedOption;
        }

        private void MetroMessageBoxLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!_timerOn)
            {
                return;
            }
            timerTextBlock.Visibility = Visibility.Visible;
            _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Tick += new EventHandler(TimerTick);
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            try
            {
                // With seconds = 3, the ticks show 2, 1 and 0. The fourth tick, about four seconds
                // after loading, stops the timer and closes the window as Cancel.
                if (_seconds > 0)
                {
                    SecondCounter = SecondCounter - 1;
                    timerTextBlock.Text = string.Format(SecondCounterFormat, SecondCounter.ToString(CultureInfo.CurrentCulture));
                    
                }
                else
                {
                    _timer.Stop();
                    CancelButtonClick(null, null);
                }
            }
            catch (Exception)
            {
            }
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            _mSelectedOption = MessageBoxResult.OK;
            Close();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            _mSelectedOption = MessageBoxResult.Cancel;
            Close();
        }
        
        private void RestartButtonClick(object sender, RoutedEventArgs e)
        {
            _mSelectedOption = MessageBoxResult.Yes;
            Close();
        }
    }
}
