using System;
using System.Windows;
using System.Windows.Threading;


namespace GalleLix
{
   public static  class uiElementExtension
    {
        // This is an Action that does nothing. It can be passed to the Dispatcher, and it will cause the Dispatcher to force an update
        private static Action NoDoDelegate = () => { };

        /// <summary>
        /// Forces the Dispatcher to update the UIElement
        /// </summary>
        /// <param name="uiElement"></param>
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Loaded, NoDoDelegate);
        }

    }
}
