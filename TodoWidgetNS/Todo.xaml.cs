using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Input;
using SliderView.API;

namespace TodoWidgetNS
{
    /// <summary>
    /// Interaction logic for Todo.xaml
    /// </summary>
    public partial class Todo : UserControl
    {
        // identifiants de stockage
        private const string STORAGE_KEY_TEXT = "TODOLIST_TEXT";
        /// <summary>
        /// Check states are stored as "checked" or "unchecked" under this key, at the same index as
        /// the row's text.
        /// </summary>
        private const string STORAGE_KEY_CHECK = "TODOLIST_CHECK";
        private SliderViewUIInterface m_UIInterface;
        private Settings m_settings;
        // 
        // Animations pour faire défiler le texte
        //
        DispatcherTimer timerAnimation;
        DispatcherTimer timer;
        /// <summary>
        /// Scroll direction for the step timer: 0 scrolls down and -1 scrolls up; it starts at 0.
        /// </summary>
        int direction;
        //
        //  Détéction du click sur l'image de droite pour supprimer l'element
        //
        TodoListItem m_todoListItemDeleting;
        /// <summary>
        /// Time of the last left press on any row's delete image; the release handler compares
        /// against it so that only quick clicks delete.
        /// </summary>
        int m_TimestampDeletingDown;
        public Todo(SliderViewUIInterface _UIInterface, Settings settings)
        {
            InitializeComponent();
            m_UIInterface = _UIInterface;
            m_settings = settings;

            applySetting();

            LoadTodoList();

            timerAnimation = new DispatcherTimer();
            timerAnimation.Tick += new EventHandler(TimerAnimationTick);
            timerAnimation.Interval = TimeSpan.FromSeconds(5);

            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(TimerTick);
            timer.Interval = TimeSpan.FromMilliseconds(50);
            // Only the pause timer is started here; the step timer is started from the pause
            // timer's tick.
            timerAnimation.Start();
        }

        void applySetting()
        {
            setTitle();
        }

        /// <summary>
        /// Runs every 5 seconds while idle and hands over to the step timer only when the host
        /// window is visible and more than 10 pixels can be scrolled; otherwise it keeps waiting.
        /// </summary>
        void TimerAnimationTick(object sender, EventArgs e)
        {
            if (!m_UIInterface.isWindowVisible()) {
                return;
            }

            if (TodoScrollViewer.ScrollableHeight <= 10) {
                return;
            }

            // Stopping itself means the pause restarts only when the step timer reaches an end or
            // the mouse leaves the list.
            timer.Start();
            timerAnimation.Stop();
        }

        /// <summary>
        /// Moves the list one pixel per 50 ms tick, about 20 pixels a second, so a 200 pixel
        /// scrollable height takes roughly 10 seconds to cross before the direction flips and the 5
        /// second pause resumes.
        /// </summary>
        void TimerTick(object sender, EventArgs e)
        {
            if (!m_UIInterface.isWindowVisible()) {
                timer.Stop();
                timerAnimation.Start();
            }
            if (direction == 0)
            {
                TodoScrollViewer.ScrollToVerticalOffset(TodoScrollViewer.VerticalOffset + 1);
                // Reaching the bottom flips the direction to upward and returns control to the
                // pause timer.
                if (TodoScrollViewer.VerticalOffset >= TodoScrollViewer.ScrollableHeight)
                {
                    direction = -1;
                    timer.Stop();
                    timerAnimation.Start();
                }
            } 
            if (direction == -1)
            {
                TodoScrollViewer.ScrollToVerticalOffset(TodoScrollViewer.VerticalOffset - 1);
                if (TodoScrollViewer.VerticalOffset <= 0)
                {
                    direction = 0;
                    timer.Stop();
                    timerAnimation.Start();
                }
            }

        }


        void setTitle()
        {
            string title = "Todo";
            m_UIInterface.setTitle(title);
        }

        //
        //  LOAD AND SAVE TEXT
        //
        void LoadTodoList()
        {
            // The count under the text key bounds the reads for both keys; any check value other
            // than the exact string "checked" gives an unchecked row, and null texts are skipped.
            long maxItem = m_UIInterface.getNbTextFromStore(STORAGE_KEY_TEXT);
            for (int i = 0; i < maxItem; i++) {
                string text = m_UIInterface.getTextFromStore(STORAGE_KEY_TEXT, i);
                string check = m_UIInterface.getTextFromStore(STORAGE_KEY_CHECK, i);
                if (text != null) {
                    addNewTodoItem(text, (check == "checked"));
                }
            }

            // Ensures a blank row at the end; for example, after three non-empty rows are loaded,
            // a fourth empty row is added.
            addNewItemIfNeeded();
        }

        /// <summary>
        /// Each of the row's three parts gets the row itself in Tag, so the shared handlers can
        /// tell which row raised an event; rows are appended, so a row's panel index matches its
        /// store index.
        /// </summary>
        void addNewTodoItem(string text, bool todochecked)
        {
            TodoListItem item = new TodoListItem();
            item.Text.Text = text;
            item.CheckTodo(todochecked);

            item.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            item.deleteBitmap.Tag = item;
            item.deleteBitmap.MouseLeftButtonDown += new MouseButtonEventHandler(deleteBitmap_MouseLeftButtonDown);
            item.deleteBitmap.MouseLeftButtonUp += new MouseButtonEventHandler(deleteBitmap_MouseLeftButtonUp);
            item.Text.Tag = item;        
            item.Text.LostFocus +=new System.Windows.RoutedEventHandler(Text_LostFocus);
            item.checkBitmap.Tag = item;
            item.checkBitmap.MouseLeftButtonUp += new MouseButtonEventHandler(checkBitmap_MouseLeftButtonUp);

            TodoListPanel.Children.Add(item);
        }

        void ApplyColorBackground()
        {
            for (int i = 0; i < TodoListPanel.Children.Count; i++) {
                TodoListItem item = (TodoListItem)TodoListPanel.Children[i];
                if (i % 2 == 0) {
                    item.ItemMain.Background = new SolidColorBrush(Color.FromArgb(70, 255, 255, 255));
                } else {
                    item.ItemMain.Background = new SolidColorBrush(Color.FromArgb(25, 255, 255, 255));
                }
            }
        }


        /// <summary>
        /// Toggles the row and saves only its check state, at the row's current panel index.
        /// </summary>
        void checkBitmap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TodoListItem item = (TodoListItem)((Image)sender).Tag;
            item.CheckTodo(!item.TodoChecked);
            m_UIInterface.saveTextToStore(
                STORAGE_KEY_CHECK, 
                (item.TodoChecked ? "checked" : "unchecked"), 
                TodoListPanel.Children.IndexOf(item));
        }

        /// <summary>
        /// Saves the edited text at the row's panel index when the text box loses focus, then adds
        /// a new blank row if the last row now has text.
        /// </summary>
        void Text_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TodoListItem item = (TodoListItem)((TextBox)sender).Tag;
            m_UIInterface.saveTextToStore(STORAGE_KEY_TEXT, item.Text.Text, TodoListPanel.Children.IndexOf(item));
            addNewItemIfNeeded();
        }

        /// <summary>
        /// Adds a blank row when the panel is empty or when the last row's text has non-whitespace
        /// characters; a whitespace-only last row counts as blank and is left in place. The stripes
        /// are reapplied in every case.
        /// </summary>
        void addNewItemIfNeeded()
        {
            if (TodoListPanel.Children.Count == 0) {
                addNewTodoItem("", false);
                ApplyColorBackground();
                return;
            }

            TodoListItem item = (TodoListItem)TodoListPanel.Children[TodoListPanel.Children.Count - 1];
            if (item.Text.Text.Trim().Length > 0) {
                addNewTodoItem("", false);
            }
            ApplyColorBackground();
        }

        /// <summary>
        /// Records the press time, which the release handler uses to measure the click duration.
        /// </summary>
        void deleteBitmap_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_TimestampDeletingDown = e.Timestamp;
        }

        /// <summary>
        /// Starts deleting a row when its delete image is released, unless another delete is still
        /// animating or the press lasted over 1000 ms. For example, a press at timestamp 5000 and a
        /// release at 6200 is ignored.
        /// </summary>
        void deleteBitmap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_todoListItemDeleting != null) {
                return;
            }

            int m_TimestampDeletingUp = e.Timestamp;
            if (m_TimestampDeletingUp - m_TimestampDeletingDown > 1000)
            {
                return;
            }
            TodoListItem item = (TodoListItem)((Image)sender).Tag;

            // Held until the animation completes, and it blocks further deletes in the meantime.
            m_todoListItemDeleting = item;

            // Width is fixed to the grid's current width so the row does not reflow while its
            // height shrinks.
            item.Width = MainGrid.ActualWidth;
            System.Windows.Media.Animation.DoubleAnimation textanim = new System.Windows.Media.Animation.DoubleAnimation();
            textanim.From = item.ActualHeight;
            textanim.To = 0;
            textanim.DecelerationRatio = 0.9;
            // With SpeedRatio 0.5, the 200 ms duration plays over about 400 ms.
            textanim.SpeedRatio = 0.5;
            textanim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 200));
            textanim.Completed += new EventHandler(moveAnimation_Completed);
            // Passing null first removes any animation already on Height, so the new one starts
            // cleanly from the row's actual height.
            item.BeginAnimation(Grid.HeightProperty, null);
            item.BeginAnimation(Grid.HeightProperty, textanim);

        }


        /// <summary>
        /// Removes the animated row, restores a blank row at the end, rewrites the whole store so
        /// the indices close the gap, then restripes. For example, deleting row 1 of rows 0 to 3
        /// moves old rows 2 and 3 to indices 1 and 2.
        /// </summary>
        void moveAnimation_Completed(object sender, EventArgs e)
        {
            TodoListPanel.Children.Remove(m_todoListItemDeleting);
            m_todoListItemDeleting = null;
            addNewItemIfNeeded();

            saveAllText();
            ApplyColorBackground();
        }

        /// <summary>
        /// Both keys are passed to deleteTextFromStore with -1, then rows are written from index 0.
        /// The loop stops before the last row, which addNewItemIfNeeded has just made blank.
        /// </summary>
        void saveAllText()
        {
            m_UIInterface.deleteTextFromStore(STORAGE_KEY_TEXT, -1);
            m_UIInterface.deleteTextFromStore(STORAGE_KEY_CHECK, -1);
            for (int i =0; i < TodoListPanel.Children.Count -1; i++) {
                TodoListItem item = (TodoListItem)TodoListPanel.Children[i];
                m_UIInterface.saveTextToStore(STORAGE_KEY_TEXT, item.Text.Text, i);
                m_UIInterface.saveTextToStore(STORAGE_KEY_CHECK, (item.TodoChecked ? "checked": "unchecked"), i);
            }
        }

        /// <summary>
        /// Stops both timers and detaches their handlers; a new delegate to the same method and
        /// target removes the earlier subscription. The fields are then set to null, which the
        /// mouse handlers check for.
        /// </summary>
        public void unload()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Tick -= new EventHandler(TimerTick);
                this.timer = null;
            }
            if (this.timerAnimation != null)
            {
                this.timerAnimation.Stop();
                this.timerAnimation.Tick -= new EventHandler(TimerAnimationTick);
                this.timerAnimation = null;
            }
        }

        /// <summary>
        /// Only resets the title, since applySetting does nothing else.
        /// </summary>
        public void RefreshSettings()
        {
            this.applySetting();
        }

        /// <summary>
        /// While the pointer is over the list, the scroll bar is shown and both timers stop, so
        /// automatic scrolling does not move the list under the user.
        /// </summary>
        private void TodoScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            TodoScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            if (this.timerAnimation != null)
            {
                this.timerAnimation.Stop();
            }
            if (this.timer != null)
            {
                this.timer.Stop();
            }
            
        }

        /// <summary>
        /// Leaving hides the scroll bar and restarts only the pause timer, which later starts the
        /// step timer again; the scroll position and direction are kept.
        /// </summary>
        private void TodoScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            TodoScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            if (this.timerAnimation != null)
            {
                this.timerAnimation.Start();
            }
        }
    }
}
