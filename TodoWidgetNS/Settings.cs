/*
 * Declares an empty settings class derived from XMLImportExport, adding no fields or behaviour.
 */
using System.Xml.Serialization;
using SliderView.API;

namespace TodoWidgetNS
{
    public class Settings : XMLImportExport
    {
        public Settings()
        {
        }

    }
}
