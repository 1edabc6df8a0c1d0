/*
 * Holds the ButtonMode chosen for one method. Only one is allowed per method, it is inherited by
 * overrides, and the mode defaults to AlwaysEnabled.
 */
using System;

namespace EasyButtons
{
    /// <summary>
    /// Add a ButtonAttribute to a method to show a button in the inspector that invokes it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonMode mode;

        public ButtonAttribute(ButtonMode mode = ButtonMode.AlwaysEnabled)
        {
            this.mode = mode;
        }
    }
}
