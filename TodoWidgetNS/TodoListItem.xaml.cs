using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace TodoWidgetNS
{
    /// <summary>
    /// Interaction logic for TodoListItem.xaml
    /// </summary>
    public partial class TodoListItem : UserControl
    {
        public TodoListItem()
        {
            InitializeComponent();
            // Sets the unchecked image and normal font as soon as the row is created.
            this.CheckTodo(false);
        }

        public bool TodoChecked
        {
            get;
            set;
        }
        public void CheckTodo(bool todochecked = true)
        {
            if (todochecked)
            {
                TodoChecked = true;
                this.checkBitmap.Source = new BitmapImage(new Uri("Images/checked.png", UriKind.Relative));
                this.Text.FontStyle = System.Windows.FontStyles.Oblique;
            }
            else
            {
                TodoChecked = false;
                this.checkBitmap.Source = new BitmapImage(new Uri("Images/unchecked.png", UriKind.Relative));
                this.Text.FontStyle = System.Windows.FontStyles.Normal;
            }
        }

        private void checkBitmap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void deleteBitmap_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering over the delete image swaps between two images loaded from relative paths.
            this.deleteBitmap.Source = new BitmapImage(new Uri("Images/close.png", UriKind.Relative));
        }

        private void deleteBitmap_MouseLeave(object sender, MouseEventArgs e)
        {
            this.deleteBitmap.Source = new BitmapImage(new Uri("Images/closemouseout.png", UriKind.Relative));
        }
    }
}
