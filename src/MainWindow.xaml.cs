/*
 * Turns the window into a tone keyboard. Nine numbered handlers can be reached by button or by a
 * system-wide Alt+numpad hotkey; each one reads a frequency box and the shared duration box and
 * asks PlaySineWave for a tone. PlaySineWave runs on the UI thread and gives the tone to the first
 * of three voices whose flag is clear; if all three are busy, the press plays nothing. Each voice
 * plays through its own output device on a thread-pool task and sleeps for the duration before
 * stopping. Hotkeys are registered once the window handle exists and are released when the window
 * closes.
 */
namespace WpfApp1
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Threading.Tasks;
    using NAudio.Wave;
    using System.Threading;
    using System.Reflection.Emit;
    using Microsoft.Win32;

    public partial class MainWindow : Window
    {

        /// <summary>
        /// Runs on Loaded because the window's HWND exists by then. The hook lets WndProc receive
        /// WM_HOTKEY, and each Alt+numpad key is registered under its own id so WndProc can tell
        /// the keys apart.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(WndProc);
            RegisterHotKey(handle, HOTKEY_ID_1, MOD_ALT, VK_NUMPAD1);
            RegisterHotKey(handle, HOTKEY_ID_2, MOD_ALT, VK_NUMPAD2);
            RegisterHotKey(handle, HOTKEY_ID_3, MOD_ALT, VK_NUMPAD3);
            RegisterHotKey(handle, HOTKEY_ID_4, MOD_ALT, VK_NUMPAD4);
            RegisterHotKey(handle, HOTKEY_ID_5, MOD_ALT, VK_NUMPAD5);
            RegisterHotKey(handle, HOTKEY_ID_6, MOD_ALT, VK_NUMPAD6);
            RegisterHotKey(handle, HOTKEY_ID_7, MOD_ALT, VK_NUMPAD7);
            RegisterHotKey(handle, HOTKEY_ID_8, MOD_ALT, VK_NUMPAD8);
            RegisterHotKey(handle, HOTKEY_ID_9, MOD_ALT, VK_NUMPAD9);
        }

        /// <summary>
        /// Uses the same nine ids as MainWindow_Loaded, so any hotkey added there needs a matching
        /// call here.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            UnregisterHotKey(handle, HOTKEY_ID_1);
            UnregisterHotKey(handle, HOTKEY_ID_2);
            UnregisterHotKey(handle, HOTKEY_ID_3);
            UnregisterHotKey(handle, HOTKEY_ID_4);
            UnregisterHotKey(handle, HOTKEY_ID_5);
            UnregisterHotKey(handle, HOTKEY_ID_6);
            UnregisterHotKey(handle, HOTKEY_ID_7);
            UnregisterHotKey(handle, HOTKEY_ID_8);
            UnregisterHotKey(handle, HOTKEY_ID_9);
        }

        // 定义你想要监听的热键  
        // MOD_ALT 和 VK_NUMPAD1 是常量 
        private const int HOTKEY_ID = 9000;
        /// <summary>
        /// Win32 modifier flag and virtual-key codes passed to RegisterHotKey; the numpad codes run
        /// consecutively from VK_NUMPAD1 to VK_NUMPAD9.
        /// </summary>
        private const uint MOD_ALT = 0x0001;
        private const uint VK_F1 = 0x70;
        private const uint VK_NUMPAD1 = 0x61;
        private const uint VK_NUMPAD2 = 0x62;
        private const uint VK_NUMPAD3 = 0x63;
        private const uint VK_NUMPAD4 = 0x64;
        private const uint VK_NUMPAD5 = 0x65;
        private const uint VK_NUMPAD6 = 0x66;
        private const uint VK_NUMPAD7 = 0x67;
        private const uint VK_NUMPAD8 = 0x68;
        private const uint VK_NUMPAD9 = 0x69;

        /// <summary>
        /// Ids handed to RegisterHotKey and matched in WndProc's switch; they only need to be
        /// distinct, and the id for numpad key n is n × 10.
        /// </summary>
        private const int HOTKEY_ID_1 = 10;
        private const int HOTKEY_ID_2 = 20;
        private const int HOTKEY_ID_3 = 30;
        private const int HOTKEY_ID_4 = 40;
        private const int HOTKEY_ID_5 = 50;
        private const int HOTKEY_ID_6 = 60;
        private const int HOTKEY_ID_7 = 70;
        private const int HOTKEY_ID_8 = 80;
        private const int HOTKEY_ID_9 = 90;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// _isPlaying1 to _isPlaying3 are set on the UI thread when PlaySineWave picks a voice, and
        /// cleared by the worker thread that owns it. _isPlaying0 exists only within a single
        /// PlaySineWave call.
        /// </summary>
        private bool _isPlaying0 = false;
        private bool _isPlaying1 = false;
        private bool _isPlaying2 = false;
        private bool _isPlaying3 = false;

        public MainWindow()
        {
            InitializeComponent();
            // Hotkey setup waits for Loaded because the window handle does not exist yet while the
            // constructor runs.
            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;


        }


        /// <summary>
        /// Starts all three voice methods at once on the thread pool, without PlaySineWave's flag
        /// check, and offsets the second and third upward: with 440 in the box the tones are 440,
        /// 456 and 460 Hz, each lasting 1000 ms. Each voice sets its own flag when it starts, so a
        /// PlaySineWave call made during that second skips those voices.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (int.TryParse(frequencyTXT.Text, out int baseFrequency))
            {
                Task.Run(() => PlaySineWave1(baseFrequency, 1000)); // 播放1秒  
                Task.Run(() => PlaySineWave2(baseFrequency + 16, 1000)); // 播放1秒 
                Task.Run(() => PlaySineWave3(baseFrequency + 20, 1000)); // 播放1秒 
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// The cast truncates the slider's double value, so 440.9 shows as "440"; setting
        /// frequency.Value from frequencyTXT_KeyDown also lands here and rewrites the box.
        /// </summary>
        private void frequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // frequency.Value 将包含滑动条的当前值  
            frequencyTXT.Text = ((int)frequency.Value).ToString();
        }


        /// <summary>
        /// Enter commits the box. The integer must lie within the slider's Minimum..Maximum; it
        /// then moves the slider and plays one 1000 ms tone through PlaySineWave.
        /// </summary>
        private void frequencyTXT_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) // 判断是否按下了Enter键
            {
                if (int.TryParse(frequencyTXT.Text, out int value))
                {
                    if (value >= frequency.Minimum && value <= frequency.Maximum)
                    {
                        frequency.Value = value;
                        PlaySineWave(value, 1000);
                    }
                    else
                    {
                        MessageBox.Show($"Value must be between {frequency.Minimum} and {frequency.Maximum}");
                    }
                }
                else
                {
                    MessageBox.Show("Please enter a valid number.");
                }
                e.Handled = true; // 阻止默认的回车换行行为
            }
        }

        /// <summary>
        /// Runs only on the UI thread, because every caller is a UI handler or a Dispatcher.Invoke,
        /// so the flag tests here run one call at a time. Whichever branch fires first raises
        /// _isPlaying0, which fails every later test, so one call starts at most one voice: the
        /// lowest-numbered idle one. Example: if voice 1 is busy and voice 2 is idle, the first
        /// test fails, the second starts voice 2, and the third is blocked by _isPlaying0.
        /// </summary>
        private void PlaySineWave(float frequency, int durationMs)
        {






            if (!_isPlaying1 && !_isPlaying0)
            {
                _isPlaying0 = true;
                // Set here, before the task begins, so a call arriving before PlaySineWave1 starts
                // already sees voice 1 as taken.
                _isPlaying1 = true;
                Task.Run(() => PlaySineWave1(frequency, durationMs));
            }


            if (!_isPlaying2 && !_isPlaying0)
            {
                _isPlaying0 = true;
                _isPlaying2 = true;
                Task.Run(() => PlaySineWave2(frequency, durationMs));
            }


            if (!_isPlaying3 && !_isPlaying0)
            {
                _isPlaying0 = true;
                _isPlaying3 = true;
                Task.Run(() => PlaySineWave3(frequency, durationMs));
            }

            // Cleared so the next call can pick a voice again; only the per-voice flags carry
            // state between calls.
            _isPlaying0 = false;
        }




        /// <summary>
        /// Voice 1, run on a thread-pool task. The base amplitude 0.25 and the custom Amplitude
        /// multiply in Read, so setting Amplitude to 1 gives a peak of 0.25 × 1 = 0.25, matching
        /// voices 2 and 3. That assignment replaces the 0.25f passed to the constructor.
        /// </summary>
        private void PlaySineWave1(float frequency, int durationMs)
        {
            _isPlaying1 = true;
            var sineWaveProvider = new CustomSineWaveProvider32(frequency, 0.25f);
            // Read divides by WaveFormat.SampleRate, so the format is set before Init hands the
            // provider to the device.
            sineWaveProvider.SetWaveFormat(44100, 1); // 44.1kHz, mono  
            sineWaveProvider.Amplitude = 1f;

            // Play returns at once and WaveOutEvent pulls samples on its own. The provider never
            // runs out, so Thread.Sleep on this task sets the tone length, and then Stop and
            // disposal release the device.
            using (var outputDevice = new WaveOutEvent())
            {
                outputDevice.Init(sineWaveProvider);
                outputDevice.Play();
                Thread.Sleep(durationMs);
                outputDevice.Stop();
            }
            // Cleared only after the device is disposed, so PlaySineWave does not hand this voice
            // out while its device is still open.
            _isPlaying1 = false;

        }
        /// <summary>
        /// Same sequence as PlaySineWave1, using the plain provider at amplitude 0.25 and tracked
        /// by _isPlaying2.
        /// </summary>
        private void PlaySineWave2(float frequency, int durationMs)
        {
            _isPlaying2 = true;
            var sineWaveProvider = new SineWaveProvider32(frequency, 0.25f);
            sineWaveProvider.SetWaveFormat(44100, 1); // 44.1kHz, mono  

            using (var outputDevice = new WaveOutEvent())
            {
                outputDevice.Init(sineWaveProvider);
                outputDevice.Play();
                Thread.Sleep(durationMs);
                outputDevice.Stop();
            }
            _isPlaying2 = false;

        }

        /// <summary>
        /// Same sequence as PlaySineWave2, tracked by _isPlaying3.
        /// </summary>
        private void PlaySineWave3(float frequency, int durationMs)
        {
            _isPlaying3 = true;
            var sineWaveProvider = new SineWaveProvider32(frequency, 0.25f);
            sineWaveProvider.SetWaveFormat(44100, 1); // 44.1kHz, mono  

            using (var outputDevice = new WaveOutEvent())
            {
                outputDevice.Init(sineWaveProvider);
                outputDevice.Play();
                Thread.Sleep(durationMs);
                outputDevice.Stop();
            }
            _isPlaying3 = false;

        }

        /// <summary>
        /// For WM_HOTKEY, wParam carries the id given to RegisterHotKey; for example, Alt+Numpad3
        /// arrives as 30 and runs num3_Click as if its button had been clicked. handled stays false
        /// and zero is returned, so every message still goes on to WPF's normal processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0312) // WM_HOTKEY  
            {
                int id = wParam.ToInt32();
                switch (id)
                {
                    case HOTKEY_ID_1:
                        num1_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_2:
                        num2_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_3:
                        num3_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_4:
                        num4_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_5:
                        num5_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_6:
                        num6_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_7:
                        num7_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_8:
                        num8_Click(this, new RoutedEventArgs());
                        break;
                    case HOTKEY_ID_9:
                        num9_Click(this, new RoutedEventArgs());
                        break;

                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Parses this key's frequency box as a float, so values like 523.25 work, and parses the
        /// shared duration box as whole milliseconds; if either fails, nothing plays.
        /// Dispatcher.Invoke waits for the UI thread, so PlaySineWave runs only after this handler
        /// has returned.
        /// </summary>
        private void num1_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum1.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum2.
        /// </summary>
        private void num2_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum2.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum3.
        /// </summary>
        private void num3_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum3.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum4.
        /// </summary>
        private void num4_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum4.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum5.
        /// </summary>
        private void num5_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum5.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum6.
        /// </summary>
        private void num6_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum6.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum7.
        /// </summary>
        private void num7_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum7.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {

                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum8.
        /// </summary>
        private void num8_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum8.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Same as num1_Click, reading freqnum9.
        /// </summary>
        private void num9_Click(object sender, RoutedEventArgs e)
        {
            if (float.TryParse(freqnum9.Text, out float baseFrequency) && int.TryParse(playtimetxt.Text, out int durationMs))
            {
                // 使用 Task.Run 来将同步方法调用转换为异步执行
                Task.Run(() =>
                {
                    // 使用 Dispatcher.Invoke 来确保在UI线程上执行PlaySineWave
                    Dispatcher.Invoke(() => PlaySineWave(baseFrequency, durationMs));
                });
            }
            else
            {
                MessageBox.Show("Please enter a valid number.");
            }
        }

        /// <summary>
        /// Rounds rather than truncates, so a slider at 1000.6 shows "1001", which int.TryParse in
        /// the other handlers can read.
        /// </summary>
        private void playtime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (playtimetxt != null && playtime != null) // 确保控件已经被创建
            {
                // playtime.Value 将包含滑动条的当前值 
                playtimetxt.Text = Math.Round(playtime.Value).ToString();
            }
        }


        /// <summary>
        /// Enter commits a duration in milliseconds within the slider's range, moves the slider,
        /// and plays one tone at the integer in frequencyTXT for that long. If the frequency box is
        /// invalid, the error appears after the slider has already moved.
        /// </summary>
        private void playtimetxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) // 判断是否按下了Enter键
            {
                if (int.TryParse(playtimetxt.Text, out int value))
                {
                    if (value >= playtime.Minimum && value <= playtime.Maximum)
                    {
                        playtime.Value = value;
                        if (int.TryParse(frequencyTXT.Text, out int baseFrequency))
                        {
                            PlaySineWave(baseFrequency, value);
                        }
                        else
                        {
                            MessageBox.Show("Please enter a valid number.");
                        }
                    }
                    else
                    {
                        MessageBox.Show($"Value must be between {playtime.Minimum} and {playtime.Maximum}");
                    }
                }
                else
                {
                    MessageBox.Show("Please enter a valid number.");
                }
                e.Handled = true; // 阻止默认的回车换行行为
            }
        }

        /// <summary>
        /// Preset that fills the nine boxes read by num1_Click to num9_Click; they are read on each
        /// press, so the new set applies from the next key.
        /// </summary>
        private void violin02_Click(object sender, RoutedEventArgs e)
        {
            freqnum1.Text = "523.25";
            freqnum2.Text = "587.33";
            freqnum3.Text = "659.26";
            freqnum4.Text = "698.46";
            freqnum5.Text = "783.99";
            freqnum6.Text = "880.00";
            freqnum7.Text = "987.77";
            freqnum8.Text = "1046.50";
            freqnum9.Text = "1174.66";
        }

        /// <summary>
        /// Second preset for the same nine boxes; its eighth and ninth values equal the first two
        /// values of violin02_Click.
        /// </summary>
        private void piano_setting_Click(object sender, RoutedEventArgs e)
        {
            freqnum1.Text = "261.63";
            freqnum2.Text = "293.66";
            freqnum3.Text = "329.63";
            freqnum4.Text = "349.23";
            freqnum5.Text = "392.00";
            freqnum6.Text = "440.00";
            freqnum7.Text = "493.88";
            freqnum8.Text = "523.25";
            freqnum9.Text = "587.33";
        }
    }
}
