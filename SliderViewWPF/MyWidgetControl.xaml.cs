/*
 * Hosts one dashboard tile: a widget's UI element sits in a grid on top of a loading spinner, an
 * error image and a white border, and setWidgetState switches which of these show. The CMyWidget
 * held in Tag identifies the tile to the main window and to the store helpers, which all forward
 * to MainWindow.getStore keyed by that widget. clickWidgetAnimation plays a shrink-and-restore
 * press on a registered ScaleTransform and then runs a callback such as runShortcut or
 * enterToWidgetDesktop. Reads and UI changes that may come from a widget's render thread go
 * through Dispatcher.Invoke, which blocks the caller until the UI thread has run them.
 */
using SliderView.API;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SliderViewWPF
{
    public partial class MyWidgetControl : UserControl
    {
        /// <summary>
        /// READY hides every overlay and clears the background. LOADING shows the running spinner
        /// on a translucent white background with the border. ERROR stops the spinner, shows the
        /// error image and hides the hosted control.
        /// </summary>
        public enum WidgetState
        {
            READY = 0,
            LOADING = 1,
            ERROR = 2
        }

        // Color
        System.Windows.Media.Color m_backgroundColor1 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
        /// <summary>
        /// These two fields record what SetBackgroundcolor last applied; after the single-colour
        /// overload the second colour stays fully transparent.
        /// </summary>
        System.Windows.Media.Color m_backgroundColor2 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
        // Image
        private CMyBitmap m_Bitmap;

        private CMyBitmap m_Icon;

        // Transform
        private Transform m_ScaleTransform;
        /// <summary>
        /// Every navigation, store and grid-size call goes through this window, so it must be set
        /// by the constructor or setMainWindow before those calls.
        /// </summary>
        private MainWindow m_mainWindow;

        // widget object
        private UIElement m_WidgetControl;

        /// <summary>
        /// Stored by clickWidgetAnimation and run by the default completion handler once the press
        /// animation ends.
        /// </summary>
        public SliderViewUIInterface.d_clickWidgetAnimationCompleted callAfterClickAnimationCompleted;
        /// <summary>
        /// Has the same shape as EventHandler, so a custom completion handler can be wrapped into
        /// the storyboard's Completed event.
        /// </summary>
        public delegate void d_clickWidgetAnimationCompletedControl(object sender, EventArgs e);

        public MyWidgetControl(MainWindow mainWindow, bool showWaitAnimation = true)
        {
            InitializeComponent();

            m_mainWindow = mainWindow;
            Canvas.SetLeft(m_3DGraphicElementContent, 0);
            Canvas.SetTop(m_3DGraphicElementContent, 0);
            // An empty TransformGroup is installed so SetScale and Scale can cast RenderTransform
            // to it and swap its children; any other transform here would make those casts throw.
            m_MainGraphicElement.RenderTransform = new TransformGroup();

            //Transparent 20
            m_3DGraphicElementContent.Background = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromArgb(45, 0xff, 0xff, 0xff));

            // The initial state then overrides the background set above: READY makes it
            // transparent, and LOADING sets the same translucent white.
            if (showWaitAnimation == false)
                setWidgetState(MyWidgetControl.WidgetState.READY);
            else
                setWidgetState(MyWidgetControl.WidgetState.LOADING);
        }

        /// <summary>
        /// The element is added after the overlays in the grid, so it draws on top of them; only
        /// the last element given is kept in m_WidgetControl, so removeWidgetControl removes just
        /// that one.
        /// </summary>
        public void setWidgetControl(UIElement control)
        {
            m_WidgetControl = control;
            m_3DGraphicElementContent.Children.Add(m_WidgetControl);
        }

        /// <summary>
        /// The synchronous Invoke lets a widget's render thread remove its element; nothing happens
        /// when no element is set.
        /// </summary>
        public void removeWidgetControl()
        {
            if (m_WidgetControl != null)
            {
                //invoke pour mettre l'UI à jour depuis le thread qui l'a créé (widget.render)
                this.Dispatcher.Invoke(new Action(() =>
                {
                    m_3DGraphicElementContent.Children.Remove(m_WidgetControl);
                    m_WidgetControl = null;
                }));
            }
        }

        public void setWidgetState(WidgetState state)
        {
            // Runs at Render priority and blocks the caller until the visuals have been switched.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                if (state == WidgetState.READY)
                {
                    WaitAnimationCtrl.Stop();
                    WaitAnimationCtrl.Visibility = Visibility.Hidden;
                    m_3DGraphicElementContent.Background = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
                    WhiteBorder.Visibility = Visibility.Hidden;
                    WidgetError.Visibility = Visibility.Hidden;
                    if (m_WidgetControl != null)
                        m_WidgetControl.Visibility = Visibility.Visible;
                }
                else if (state == WidgetState.LOADING)
                {
                    WaitAnimationCtrl.Start();
                    WaitAnimationCtrl.Visibility = Visibility.Visible;
                    m_3DGraphicElementContent.Background = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromArgb(45, 0xff, 0xff, 0xff));
                    WhiteBorder.Visibility = Visibility.Visible;
                    WidgetError.Visibility = Visibility.Hidden;
                    if (m_WidgetControl != null)
                        m_WidgetControl.Visibility = Visibility.Visible;
                }
                else if (state == WidgetState.ERROR)
                {
                    WaitAnimationCtrl.Stop();
                    WaitAnimationCtrl.Visibility = Visibility.Hidden;
                    m_3DGraphicElementContent.Background = new System.Windows.Media.SolidColorBrush(
                                            System.Windows.Media.Color.FromArgb(45, 0xff, 0xff, 0xff));
                    WhiteBorder.Visibility = Visibility.Visible;
                    // The hosted control is hidden here and shown again by READY or LOADING.
                    if (m_WidgetControl != null)
                        m_WidgetControl.Visibility = Visibility.Hidden;
                    WidgetError.Visibility = Visibility.Visible;
                }
            }));
        }

        /// <summary>
        /// Tag must hold the CMyWidget for this tile; any other object makes the cast throw.
        /// </summary>
        private CMyWidget getMyWidget()
        {
            return (CMyWidget)Tag;
        }

        public void setMainWindow(MainWindow mainWindow)
        {
            m_mainWindow = mainWindow;
        }

        public void SetBackgroundcolor(System.Windows.Media.Color color)
        {
            m_MainGraphicElement.Background = new System.Windows.Media.SolidColorBrush(color);
            m_backgroundColor1 = color;
            m_backgroundColor2 = System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
        }

        public void SetBackgroundcolor(System.Windows.Media.Color color1, System.Windows.Media.Color color2)
        {
            // The gradient runs left to right across the tile, from color1 at the left edge to
            // color2 at the right, in brush-relative coordinates.
            m_MainGraphicElement.Background = new System.Windows.Media.LinearGradientBrush(color1, color2, new System.Windows.Point(0, 0), new System.Windows.Point(1, 0));
            m_backgroundColor1 = color1;
            m_backgroundColor2 = color2;
        }
        public System.Windows.Media.Color getBackgroundColor1()
        {
            return m_backgroundColor1;
        }
        public System.Windows.Media.Color getBackgroundColor2()
        {
            return m_backgroundColor2;
        }

        public void SetBrush(System.Windows.Media.Brush b)
        {
            m_3DGraphicElementContent.Background = b;
        }

        /// <summary>
        /// The bitmap brush replaces the content background, and every later setWidgetState call
        /// replaces it again with a solid brush.
        /// </summary>
        public void SetBitmap(string filename)
        {
            m_Bitmap = new CMyBitmap();
            m_Bitmap.loadBitmap(filename);

            ImageBrush b = m_Bitmap.createBrush(100);
            SetBrush(b);
        }

        /// <summary>
        /// Canvases do not size their children, so the same size is set on the control and on all
        /// three nested elements; getWidth and getHeight read it back from m_MainGraphicElement.
        /// </summary>
        public void SetSize(double width, double height)
        {
            //Note : Width et Height des widgets sont uniquement stockés dans la position/taille du UI control (m_MainGraphicElement) 
            Width = width;
            Height = height;
            m_MainGraphicElement.Width = width;
            m_MainGraphicElement.Height = height;

            m_3DGraphicElement.Width = width;
            m_3DGraphicElement.Height = height;

            m_3DGraphicElementContent.Width = width;
            m_3DGraphicElementContent.Height = height;
        }

        /// <summary>
        /// Reads the width on the UI thread through a synchronous Invoke and returns the captured
        /// local, so it can be called from another thread.
        /// </summary>
        public double getWidth()
        {
            double width = 0;
            //invoke pour mettre l'UI à jour depuis le thread qui l'a créé (widget.render)
            this.Dispatcher.Invoke(new Action(() =>
            {
                width = m_MainGraphicElement.Width;
            }));
            return width;
        }

        public double getHeight()
        {
            double height = 0;
            //invoke pour mettre l'UI à jour depuis le thread qui l'a créé (widget.render)
            this.Dispatcher.Invoke(new Action(() =>
            {
                height = m_MainGraphicElement.Height;
            }));
            return height;
        }
        /// <summary>
        /// For a 200 by 100 tile at (50, 30), the relative centre is (100, 50) and the absolute one
        /// is (150, 80); an unset Canvas position makes the absolute result NaN.
        /// </summary>
        public Point getCenter(bool relativeposition = true)
        {
            if (relativeposition == true)
                return new Point(getWidth() / 2, getHeight() / 2);

            Point p = getPosition();
            return new Point(p.X + getWidth() / 2, getPosition().Y + getHeight() / 2);
        }

        public Point getPosition()
        {
            return new Point(Canvas.GetLeft(this), Canvas.GetTop(this));
        }

        // Transform
        public void SetPosition(double x, double y)
        {
            Canvas.SetLeft(this, x);
            Canvas.SetTop(this, y);
        }

        /// <summary>
        /// Clearing the group first keeps exactly one transform active, so a press animation
        /// replaces any scale set with Scale, and the reverse.
        /// </summary>
        public void SetScale(ScaleTransform scale)
        {
            TransformGroup transformGroup = (TransformGroup)m_MainGraphicElement.RenderTransform;
            transformGroup.Children.Clear();
            transformGroup.Children.Add(scale);
        }

        public void Scale(double scaleX, double scaleY)
        {
            m_ScaleTransform = new ScaleTransform(scaleX, scaleY);
            TransformGroup transformGroup = (TransformGroup)m_MainGraphicElement.RenderTransform;
            transformGroup.Children.Clear();
            transformGroup.Children.Add(m_ScaleTransform);
        }

        /// <summary>
        /// The registered name acts as a busy flag: while it exists a second click is ignored. The
        /// completion handler must unregister it, so a custom onCompleted that skips UnregisterName
        /// blocks every later press on this tile.
        /// </summary>
        public void clickWidgetAnimation(SliderViewUIInterface.d_clickWidgetAnimationCompleted runAfterCompleted = null, d_clickWidgetAnimationCompletedControl onCompleted = null)
        {
            //anim : Prelance du shortcut après un clic (sb transform completed)
            if (FindName("myScaleTransformClick") != null)
                return;
            if (onCompleted == null)
                onCompleted = clickWidgetAnimation_Completed;
            callAfterClickAnimationCompleted = runAfterCompleted;
            // Each phase lasts 60 ms: the tile shrinks from 1.0 to 0.90 in the first and grows
            // back in the second, 120 ms in all; a 200 by 100 tile reaches 180 by 90 at the
            // midpoint.
            int animationTime = 60; // 120 ms
            double ratio = 0.90;

            //Size Animation Down
            DoubleAnimation myDACScaleXDown = new DoubleAnimation();
            myDACScaleXDown.From = 1.0;
            myDACScaleXDown.To = ratio;
            myDACScaleXDown.Duration = new Duration(new TimeSpan(0, 0, 0, 0, animationTime));

            DoubleAnimation myDACScaleYDown = new DoubleAnimation();
            myDACScaleYDown.From = 1.0;
            myDACScaleYDown.To = ratio;
            myDACScaleYDown.Duration = new Duration(new TimeSpan(0, 0, 0, 0, animationTime));

            DoubleAnimation myDACScaleXUp = new DoubleAnimation();
            myDACScaleXUp.From = ratio;
            myDACScaleXUp.To = 1;
            // Starting the grow animations at 60 ms means they take over the scale properties only
            // once the shrink animations have reached 0.90, so all four can share one storyboard.
            myDACScaleXUp.BeginTime = new TimeSpan(0, 0, 0, 0, animationTime);
            myDACScaleXUp.Duration = new Duration(new TimeSpan(0, 0, 0, 0, animationTime));

            DoubleAnimation myDACScaleYUp = new DoubleAnimation();
            myDACScaleYUp.From = ratio;
            myDACScaleYUp.To = 1;
            myDACScaleYUp.BeginTime = new TimeSpan(0, 0, 0, 0, animationTime);
            myDACScaleYUp.Duration = new Duration(new TimeSpan(0, 0, 0, 0, animationTime));

            //Create ScaleTransform
            ScaleTransform scale = new ScaleTransform();
            // The scale centre is the tile's middle, so the tile shrinks toward its centre rather
            // than its top-left corner.
            scale.CenterX = getWidth() / 2;
            scale.CenterY = getHeight() / 2;
            RegisterName("myScaleTransformClick", scale);
            SetScale(scale); // this apply ScaleTransform to widget

            //foreach ScaleTransform, add DoubleAnimation
            Storyboard myStoryboardClickDown = new Storyboard();
            Storyboard.SetTargetName(myDACScaleXDown, "myScaleTransformClick");
            Storyboard.SetTargetProperty(myDACScaleXDown, new PropertyPath(ScaleTransform.ScaleXProperty));

            Storyboard.SetTargetName(myDACScaleYDown, "myScaleTransformClick");
            Storyboard.SetTargetProperty(myDACScaleYDown, new PropertyPath(ScaleTransform.ScaleYProperty));

            Storyboard.SetTargetName(myDACScaleXUp, "myScaleTransformClick");
            Storyboard.SetTargetProperty(myDACScaleXUp, new PropertyPath(ScaleTransform.ScaleXProperty));

            Storyboard.SetTargetName(myDACScaleYUp, "myScaleTransformClick");
            Storyboard.SetTargetProperty(myDACScaleYUp, new PropertyPath(ScaleTransform.ScaleYProperty));

            myStoryboardClickDown.Children.Add(myDACScaleXDown);
            myStoryboardClickDown.Children.Add(myDACScaleYDown);

            myStoryboardClickDown.Children.Add(myDACScaleXUp);
            myStoryboardClickDown.Children.Add(myDACScaleYUp);

            myStoryboardClickDown.Completed += new EventHandler(onCompleted);
            // Begin with this control resolves the target name in the control's own name scope,
            // where RegisterName put the transform.
            myStoryboardClickDown.Begin(this);
        }

        /// <summary>
        /// The default completion handler frees the name so the next press can start, then pauses
        /// the UI thread for 50 ms before running the stored callback.
        /// </summary>
        private void clickWidgetAnimation_Completed(object sender, EventArgs e)
        {
            UnregisterName("myScaleTransformClick");
            if (callAfterClickAnimationCompleted != null)
            {
                System.Threading.Thread.Sleep(50);
                callAfterClickAnimationCompleted();
            }
        }

        private CMyWidget getWidgetProperties()
        {
            return (CMyWidget)Tag;
        }

        /// <summary>
        /// Returns false without hiding the window when the tile has no shortcut. Otherwise the
        /// main window is hidden first, and on a start failure it stays hidden while the error is
        /// logged and shown.
        /// </summary>
        public bool runShortcut()
        {
            CMyWidget widget = getWidgetProperties();
            if (widget.getShortcut() != "")
            {
                m_mainWindow.hideWindow();
                try
                {
                    // Process.Start on the .NET Framework uses the shell by default, so the
                    // shortcut may also be a document or other file with an associated program.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = widget.getShortcut(),
                        Arguments = widget.getShortcutParam(),
                        WorkingDirectory = widget.getShortcutDir()
                    });
                    return true;
                }
                catch (Exception e)
                {
                    CMyLog.write(CMyLog.LogLevel.ERROR, "runShortcut error : " + e.Message);
                    System.Windows.MessageBox.Show("Error running shortcut :" + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return false;
        }

        public bool runShortcut(string shortcut, string arg, string dir)
        {
            CMyWidget widget = getWidgetProperties();
            // Whitespace-only shortcuts count as empty; the arguments and directory are passed as
            // given.
            if (shortcut.Trim() != "")
            {
                m_mainWindow.hideWindow();
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = shortcut,
                        Arguments = arg,
                        WorkingDirectory = dir
                    });
                    return true;
                }
                catch (Exception e)
                {
                    CMyLog.write(CMyLog.LogLevel.ERROR, "runShortcut error : " + e.Message);
                    System.Windows.MessageBox.Show("Error running shortcut :" + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return false;
        }

        public void enterToWidgetDesktop()
        {
            // Switches the main window to the desktop identified by this tile's ID, titled with
            // the tile's title.
            m_mainWindow.changeDesktop(getWidgetProperties().getID(), getWidgetProperties().getTitle(), false);
        }

        public void hideWindow()
        {
            m_mainWindow.hideWindow();
        }

        public void CloseOptionPanel(WidgetInterface widget, bool saveSettings = true)
        {
            m_mainWindow.CloseOptionUIView(widget, saveSettings);
        }

        public bool isWindowVisible()
        {
            return m_mainWindow.IsVisible;
        }

        public void setWidgetTitle(string title)
        {
            getMyWidget().setTitle(title);
        }

        // store api
        public System.Windows.Media.ImageBrush loadImageBruhFromStore(string imageKey)
        {
            MyDataStore store = m_mainWindow.getStore();
            byte[] img1 = store.getStorageBitmap(getMyWidget(), imageKey);
            if (img1 == null)
                return null;
            CMyBitmap bmp = new CMyBitmap();
            bmp.loadBitmap(img1);
            return bmp.createBrush(100);
        }
        public System.Drawing.Bitmap loadDrawingBitmapFromStore(string imageKey)
        {
            MyDataStore store = m_mainWindow.getStore();
            byte[] img1 = store.getStorageBitmap(getMyWidget(), imageKey);
            if (img1 == null)
                return null;
            // Unlike the brush loader, this swallows a decoding failure and reports it as null,
            // the same as a missing key.
            try
            {
                CMyBitmap bmp = new CMyBitmap();
                bmp.loadBitmap(img1);
                return bmp.getBitmap();
            }
            catch (Exception) { }
            return null;
        }
        public bool saveDrawingBitmapToStore(string imageKey, System.Drawing.Bitmap bitmap)
        {
            MyDataStore store = m_mainWindow.getStore();
            // A null bitmap deletes the stored image instead of saving one, so callers clear an
            // entry by passing null.
            if (bitmap == null)
            {
                return store.deleteStorageBitmap(getMyWidget(), imageKey);
            }
            CMyBitmap bmp = new CMyBitmap();
            bmp.loadBitmap(bitmap);
            return store.saveStorageBitmap(getMyWidget(), imageKey, bmp.getByte(90));
        }

        /// <summary>
        /// Texts are addressed by widget, key and index, so one key can hold several values;
        /// getNbTextFromStore returns how many the store counts for a key.
        /// </summary>
        public bool saveTextToStore(string StringKey, string Text, int index = 0)
        {
            MyDataStore store = m_mainWindow.getStore();
            return store.saveStorageText(getMyWidget(), StringKey, index, Text);
        }
        public string getTextFromStore(string StringKey, int index = 0)
        {
            MyDataStore store = m_mainWindow.getStore();
            return store.getStorageText(getMyWidget(), StringKey, index);
        }

        public bool deleteTextFromStore(string StringKey, int index = 0)
        {
            MyDataStore store = m_mainWindow.getStore();
            return store.deleteStorageString(getMyWidget(), StringKey, index);
        }

        public long getNbTextFromStore(string StringKey)
        {
            MyDataStore store = m_mainWindow.getStore();
            return store.getStorageNbText(getMyWidget(), StringKey);
        }

        /// <summary>
        /// return widget size in pixel
        /// </summary>
        public System.Windows.Size getSizeInPixel()
        {
            return new System.Windows.Size(getWidth(), getHeight());
        }

        /// <summary>
        /// return widget size in ratio. ex : widget size = 1x1
        /// </summary>
        public System.Windows.Size getSizeInSquare()
        {
            // Rounds the pixel size to whole grid cells: 300 pixels over 150-pixel columns gives
            // 2, and 220 gives 1.47, which rounds to 1. Math.Round's banker's rounding turns 375
            // (2.5) into 2.
            return new System.Windows.Size(Math.Round(getWidth() / m_mainWindow.getGridWidthColomn()), Math.Round(getHeight() / m_mainWindow.getGridHeightRow()));
        }

        public int getNbChild()
        {
            MyDataStore store = m_mainWindow.getStore();
            // The cast narrows the store's long count to int.
            return (int)store.getNbChild(getMyWidget());
        }
    }
}
