/*
 * Holds one navigation record of a parent number, a title and a horizontal offset, all filled by
 * the constructor; the title starts empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace SliderViewWPF
{
     internal class CMyNavigationData
     {
         public int m_Parent;
         public double m_HorizontalOffset;
         public string m_Title = "";

         public CMyNavigationData(int parent, string title, double horizontaloffset)
         {
             m_Parent = parent;
             m_Title = title;
             m_HorizontalOffset = horizontaloffset;
         }
     }
}
