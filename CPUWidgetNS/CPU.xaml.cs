/*
 * Samples total processor load and draws it as a row of vertical bars, with the latest percentage
 * in the corner. A DispatcherTimer, whose period comes from the shared Settings, calls
 * AddCPUCounter and then DrawGraph on each tick. The history list feeds the bars and lastSample
 * feeds the text. Load resets the history and restarts the timer, and it runs again when settings
 * are refreshed. unload stops the timer and disposes the performance counter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using SliderView.API;
using System.Diagnostics;

namespace CPUWidgetNS
{
    public partial class CPU : UserControl
    {
        private const float sampleFrequencyMillis = 1000f;
        private SliderViewUIInterface m_UIInterface;
        private Settings m_settings;

        private DispatcherTimer timer;
        /// <summary>
        /// Sample history, oldest first; index 0 is drawn at the left edge.
        /// </summary>
        List<int> cpuValue = new List<int>();
        /// <summary>
        /// Number of bar slots across the canvas width; it sets the bar width and bounds the
        /// history length.
        /// </summary>
        private double nbBar = 80;

        public CPU(SliderViewUIInterface _UIInterface, Settings settings)
        {
            InitializeComponent();

            m_UIInterface = _UIInterface;
            m_settings = settings;

            timer = new DispatcherTimer();
            timer.Tick += TimerTick;
            applySetting();
        }

        private void applySetting()
        {
            setTitle();
            Load();
        }

        private void setTitle()
        {
            string title = "CPU";
            m_UIInterface.setTitle(title);
        }

        public void Load()
        {
            cpuValue = new List<int>();
            timer.Stop();
            timer.Interval = TimeSpan.FromMilliseconds(m_settings.RefreshInterval);
            timer.Start();
        }

        private void DrawGraph()
        {
            // Skipped while the host window is hidden; the timer keeps collecting samples, so the
            // full history is there when the graph is redrawn on show.
            if (!m_UIInterface.isWindowVisible()) return;

            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)delegate
                {
                    this.CPUText.Text = (int)lastSample + " %";
                });

                // For a 160 x 100 px canvas, stepWidth = 2 and stepVertical = 1, so a 40 % sample
                // becomes a 1.8 px wide line from Y = 60 down to the bottom.
                double stepWidth = CPUGraph.ActualWidth / nbBar;
                double stepVertical = CPUGraph.ActualHeight / 100;

                double X = 0;

                // The whole graph is rebuilt from the list on every draw.
                CPUGraph.Children.Clear();

                for (int i = 0; i < cpuValue.Count; i++)
                {
                    Line newLine = new Line();

                    newLine.Stroke = System.Windows.Media.Brushes.DarkMagenta;

                    newLine.X1 = X;
                    newLine.X2 = X;

                    newLine.Y1 = CPUGraph.ActualHeight - cpuValue[i] * stepVertical;
                    newLine.Y2 = CPUGraph.ActualHeight;

                    newLine.HorizontalAlignment = HorizontalAlignment.Left;
                    newLine.VerticalAlignment = VerticalAlignment.Bottom;

                    newLine.StrokeThickness = stepWidth - 0.2;
                    CPUGraph.Children.Add(newLine);

                    X += stepWidth;
                }

            }
            catch (Exception x)
            {
                m_UIInterface.writeLog("CPU widget Error: " + x.Message);
            }
        }
        private void AddCPUCounter()
        {
            int CPU = (int)getCPUCounter();

            // Removal happens only when the count exceeds nbBar, and it comes before the add, so
            // the list grows to 81 entries and then stays there.
            if (cpuValue.Count > nbBar)
                cpuValue.RemoveAt(0);

            // A zero reading is stored as 1, so it still draws a one-percent bar; the text readout
            // shows the unclamped lastSample.
            if (CPU == 0) CPU = 1;

            cpuValue.Add(CPU);
        }

        private PerformanceCounter counter = null;
        private DateTime lastSampleTime;
        private float lastSample;

        private float getCPUCounter()
        {
            if (counter == null)
            {
                counter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
            }

            TimeSpan span = DateTime.UtcNow - lastSampleTime;
            // NextValue is called at most once per second, and faster ticks get the previous
            // reading again. lastSampleTime starts at DateTime.MinValue, so the first call always
            // samples.
            if (span.TotalMilliseconds > sampleFrequencyMillis)
            {
                if ((DateTime.UtcNow - lastSampleTime).TotalMilliseconds > sampleFrequencyMillis)
                {
                    lastSample = counter.NextValue();
                    lastSampleTime = DateTime.UtcNow;
                }
            }
            return lastSample;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            AddCPUCounter();
            DrawGraph();
        }

        public void unload()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= TimerTick;
                timer = null;
            }
            if (counter != null)
            {
                counter.Dispose();
            }
        }

        public void RefreshSettings()
        {
            applySetting();
        }

        public void OnShow(bool justAfterReLoaded)
        {
            if (!justAfterReLoaded)
            {
                DrawGraph();
            }
        }

        public void OnHide()
        {
        }
        public void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {
            DrawGraph();
        }

        /// <summary>
        /// The host plays its click animation and then invokes openTaskManager as a callback.
        /// </summary>
        private void ForegroundGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_UIInterface.clickWidgetAnimation(openTaskManager);
        }
        private void openTaskManager()
        {
            m_UIInterface.hideWidnow();
            m_UIInterface.runCommand("open", "taskmgr.exe");
        }
    }
}
