/*
 * Holds the saved widget state: the page address, plus the pixel offsets of the cropped area
 * within the captured page.
 */
using SliderView.API;

namespace WebWidgetNS
{
    public class Settings : XMLImportExport
    {
        public Settings()
        {
            url = "";
            xoffset = 0.0;
            yoffset = 0.0;
        }

        public string url { get; set; }
        public double xoffset { get; set; }
        public double yoffset { get; set; }
    }
}
