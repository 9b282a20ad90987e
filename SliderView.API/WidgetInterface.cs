/*
 * The contract every widget plug-in implements. The host creates the plug-in with its parameterless
 * constructor, hands it a SliderViewUIInterface, calls Init with the saved XML settings, places
 * WidgetControl in the tile and then drives it through OnShow, OnHide, OnResize, Refresh and
 * Unload. SaveXMLSettings gives back what the host stores for the next Init.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace SliderView.API
{
    public abstract class WidgetInterface
    {
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public abstract BitmapImage Icon { get; }

        public abstract bool CanBeUnloadedOnHide { get; }
        public abstract bool HasOptionDialog { get; }
        public abstract bool CanBeParent { get; }
        public abstract bool CanBeRefreshed { get; }
        public abstract bool NeedGetMouseClick { get; }

        public abstract UIElement OptionPanel { get; }
        public abstract UIElement WidgetControl { get; }
        public abstract SliderViewUIInterface SliderViewUIInterface { set; }

        /// <summary>
        /// Size of a new tile in grid squares, for example 4x2.
        /// </summary>
        public abstract Size GetDefaultSizeInSquare();
        public abstract void Init(string xmlSettings);
        public abstract void Unload();
        public abstract string SaveXMLSettings();
        public abstract void Refresh();
        public abstract void OnResize(Size newSizeInPixel, Size newSizeInSquare);
        public abstract void OnShow(bool justAfterReLoaded);
        public abstract void OnHide();
        public abstract void OnNotifyClick();
    }
}
