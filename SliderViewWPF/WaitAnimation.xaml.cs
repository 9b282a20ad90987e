/*
 * The spinner a tile shows while its widget loads: a dashed ring turning once a second from
 * Start until Stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SliderViewWPF
{
    public partial class WaitAnimation : UserControl
    {
        private DoubleAnimation m_Rotation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));

        public WaitAnimation()
        {
            InitializeComponent();
            m_Rotation.RepeatBehavior = RepeatBehavior.Forever;
        }

        public void Start()
        {
            Rotation.BeginAnimation(RotateTransform.AngleProperty, m_Rotation);
        }

        public void Stop()
        {
            Rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
