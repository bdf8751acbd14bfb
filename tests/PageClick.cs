using System.Reflection;
using DRANOZA.Alvirex.Library.Controls;

namespace DRANOZA.Parnian.Tests
{
    static class PageClick
    {
        /// <summary>
        /// Clicks the control as a click on its element does (under Mono no browser engine raises
        /// the element's event): the control's own handler runs the controller's click handlers.
        /// </summary>
        public static void ClickElement(this WebControl control)
        {
            typeof(WebControl).GetMethod("Element_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { control.Element, null });
        }
    }
}
