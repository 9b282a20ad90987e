/*
 * Holds one shortcut widget's options (target path, parameter string, working directory, title and
 * two colour strings), read and written as XML through the inherited XMLImportExport base; the
 * constructor fills defaults and takes the title from the translator.
 */
using System.Security.RightsManagement;

namespace ShortcutWidget
{
    public class Settings : SliderView.API.XMLImportExport
    {
        public Settings()
        {
            Shortcut = "";
            ShortcutParam = "";
            ShortcutDir = "";
            Title = SliderView.API.Translator.GetTranslation(this, "DefaultTitle", "New shortcut", "Widget");
            Color1 = "#FF0080FF";
            Color2 = "#FF0052A4";
        }

        public string Shortcut { get; set; }
        public string ShortcutParam { get; set; }
        public string ShortcutDir { get; set; }
        public string Title { get; set; }
        public string Color1 { get; set; }
        public string Color2 { get; set; }
    }
}
