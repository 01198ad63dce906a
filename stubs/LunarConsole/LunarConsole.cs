// Stand-in for the Lunar Mobile Console plug-in (LunarConsolePlugin, LunarConsolePluginInternal):
// the types that the game's copies of the plug-in's scripts use. There is no console overlay to
// run an action from, so the registry keeps the registered actions' names (Actions) and prints
// each change.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LunarConsolePlugin
{
    /// A console variable, as the game's CVarList holds them (the game creates none).
    public class CVar
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
    }

    /// The console's registry of actions.
    public static class LunarConsole
    {
        static readonly List<string> actions = new List<string>();

        public static IList<string> Actions { get { return actions.AsReadOnly(); } }

        public static void RegisterAction(string name, Action action)
        {
            if (!actions.Contains(name)) actions.Add(name);
            Debug.Log("[Lunar] action registered: " + name);
        }

        public static void UnregisterAction(string name)
        {
            actions.Remove(name);
            Debug.Log("[Lunar] action unregistered: " + name);
        }
    }
}

namespace LunarConsolePluginInternal
{
    public static class LunarConsoleConfig
    {
        /// Actions are part of the full console build; they are on here.
        public static bool actionsEnabled = true;
    }

    /// An action set up in the inspector: a title and the calls it makes (a UnityEvent's
    /// persistent listeners), registered under the title while its owner is alive.
    [Serializable]
    public class LunarConsoleLegacyAction
    {
        [SerializeField] string m_title;
        [SerializeField] UnityEvent m_calls = new UnityEvent();

        public LunarConsoleLegacyAction() { }
        public LunarConsoleLegacyAction(string title) { m_title = title; }
        public UnityEvent calls { get { return m_calls; } }

        public void Register() { LunarConsolePlugin.LunarConsole.RegisterAction(m_title ?? "", m_calls.Invoke); }

        public void Unregister() { LunarConsolePlugin.LunarConsole.UnregisterAction(m_title ?? ""); }
    }
}
