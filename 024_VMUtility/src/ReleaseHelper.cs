/*
 * Works by reflection in two passes. First, delegate fields named like each declared event are set
 * to null. Then, for a UIElement, the non-public WPF handler store is queried for every registered
 * routed event, and each handler found is removed.
 */
using System;
using System.Reflection;
using System.Windows;

namespace VM.Utility
{
    public static class ReleaseHelper
    {
        /// <summary>
        /// Detaches every handler from obj so that it holds no subscriber alive: the field-backed
        /// events of its class and base classes and, for a UIElement, the routed-event handlers
        /// added with += or AddHandler.
        /// </summary>
        public static void RemoveEvents(object obj)
        {
            if (obj == null)
            {
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // DeclaredOnly together with the walk up BaseType reaches private event fields of base
            // classes, which GetField on the derived type alone would not return.
            for (Type type = obj.GetType(); type != null; type = type.BaseType)
            {
                foreach (EventInfo eventInfo in type.GetEvents(flags))
                {
                    // Only events backed by a field of the same name are cleared; events with
                    // custom add and remove accessors have no such field and are left untouched.
                    FieldInfo field = type.GetField(eventInfo.Name, flags);
                    if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(obj, null);
                    }
                }
            }
            UIElement element = obj as UIElement;
            if (element == null)
            {
                return;
            }
            // EventHandlersStore and GetRoutedEventHandlers are non-public WPF members. If either
            // lookup yields nothing, for example when the element has no handlers yet, the routed
            // pass is skipped.
            object store = typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(element, null);
            MethodInfo getHandlers = store?.GetType().GetMethod("GetRoutedEventHandlers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (getHandlers == null)
            {
                return;
            }
            // Every routed event registered in the process is queried on this element, and a null
            // result for an event is skipped.
            foreach (RoutedEvent routedEvent in EventManager.GetRoutedEvents())
            {
                var handlers = getHandlers.Invoke(store, new object[] { routedEvent }) as RoutedEventHandlerInfo[];
                if (handlers == null)
                {
                    continue;
                }
                foreach (RoutedEventHandlerInfo info in handlers)
                {
                    element.RemoveHandler(routedEvent, info.Handler);
                }
            }
        }
    }
}
