/*
 * Translates the texts of the host and its widgets into the UI language. Each language has one
 * table beside the host program, SliderView.<language>.xml (for example SliderView.fr.xml), whose
 * Text elements are keyed by section, owner assembly and key. Without a table or an entry the
 * default text is kept. Tables are read once per language.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace SliderView.API
{
    public class Translator
    {
        private static Dictionary<string, Dictionary<string, string>> m_Tables = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The owner's assembly name tells apart the same key in two widgets, such as "Name".
        /// </summary>
        public static string GetTranslation(object owner, string key, string defaultText, string section)
        {
            string text;
            if (getTable().TryGetValue(section + "/" + owner.GetType().Assembly.GetName().Name + "/" + key, out text))
                return text;
            return defaultText;
        }

        /// <summary>
        /// Gives every named TextBlock and text ContentControl below root the entry keyed by its
        /// name, with root as the owner.
        /// </summary>
        public static void Translate(UIElement root, string section)
        {
            translateElement(root, root, section);
        }

        private static void translateElement(object owner, object element, string section)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && !string.IsNullOrEmpty(frameworkElement.Name))
            {
                TextBlock textBlock = element as TextBlock;
                ContentControl contentControl = element as ContentControl;
                if (textBlock != null)
                    textBlock.Text = GetTranslation(owner, frameworkElement.Name, textBlock.Text, section);
                else if (contentControl != null && contentControl.Content is string)
                    contentControl.Content = GetTranslation(owner, frameworkElement.Name, (string)contentControl.Content, section);
            }
            DependencyObject dependencyObject = element as DependencyObject;
            if (dependencyObject == null)
                return;
            foreach (object child in LogicalTreeHelper.GetChildren(dependencyObject))
                translateElement(owner, child, section);
        }

        private static Dictionary<string, string> getTable()
        {
            string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            lock (m_Tables)
            {
                Dictionary<string, string> table;
                if (m_Tables.TryGetValue(language, out table))
                    return table;
                table = new Dictionary<string, string>();
                try
                {
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SliderView." + language + ".xml");
                    if (File.Exists(path))
                    {
                        foreach (XElement section in XDocument.Load(path).Root.Elements("Section"))
                            foreach (XElement text in section.Elements("Text"))
                                table[(string)section.Attribute("name") + "/" + (string)text.Attribute("owner") + "/" + (string)text.Attribute("key")] = text.Value;
                    }
                }
                catch (Exception) { }
                m_Tables[language] = table;
                return table;
            }
        }
    }
}
