/*
 * Serializable Lunar Console settings: three flags hidden in the Inspector, with exception
 * warnings and both sort options on by default.
 */
using System;
using UnityEngine;

namespace LunarConsolePlugin
{
    [Serializable]
    public class LunarConsoleSettings
    {
        [HideInInspector]
        public bool transparentLogOverlay;
        [SerializeField]
        public string[] emails;
        public bool exceptionWarning = true;
        [HideInInspector]
        public bool sortActions = true;
        [HideInInspector]
        public bool sortVariables = true;
    }
}
