// Stand-in for the Mobile Native Popups plug-in (TheNextFlow.UnityPlugins.MobileNativePopups): a
// native alert dialog is printed (title, message, buttons) and kept open until one of its buttons
// is pressed with PressButton, the stand-in's own control (the start's `answer TEXT`); the
// pressed button closes the dialog and runs its callback. Dialogs opened over one another stack;
// a press answers the topmost.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        public class Dialog
        {
            public string Title { get; internal set; }
            public string[] Buttons { get; internal set; }
            internal Action[] callbacks;
        }

        static readonly List<Dialog> open = new List<Dialog>();

        /// The topmost open dialog, or null.
        public static Dialog OpenDialog { get { return open.Count > 0 ? open[open.Count - 1] : null; } }

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Open(title, message, new[] { accept, cancel }, new[] { onAccept, onCancel });
        }

        public static void OpenAlertDialog(string title, string message, string cancel, Action onCancel)
        {
            Open(title, message, new[] { cancel }, new[] { onCancel });
        }

        static void Open(string title, string message, string[] buttons, Action[] callbacks)
        {
            open.Add(new Dialog { Title = title, Buttons = buttons, callbacks = callbacks });
            Debug.Log("[Dialog] " + title + ": " + message + "  [" + string.Join("] [", buttons) + "]");
        }

        /// Presses the button with that label (case and outer blanks ignored) on the topmost dialog: the dialog
        /// closes and the button's callback runs. False if no open dialog has such a button.
        public static bool PressButton(string label)
        {
            var dialog = OpenDialog;
            if (dialog == null) return false;
            int i = Array.FindIndex(dialog.Buttons, b => string.Equals((b ?? "").Trim(), (label ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            if (i < 0) return false;
            open.Remove(dialog);
            Debug.Log("[Dialog] pressed " + dialog.Buttons[i]);
            dialog.callbacks[i]?.Invoke();
            return true;
        }
    }
}
