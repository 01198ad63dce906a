/*
 * Keeps a serialized list of legacy console actions, registering each one in Start and
 * unregistering them in OnDestroy, but only while LunarConsoleConfig.actionsEnabled is true;
 * otherwise the component destroys itself in Awake and again in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LunarConsolePluginInternal
{
    [Obsolete("Use 'Lunar Console Action' instead")]
    public class LunarConsoleLegacyActions : MonoBehaviour
    {
        /// <summary>
        /// When set, Awake keeps the whole GameObject alive across scene loads.
        /// </summary>
        [SerializeField]
        private bool m_dontDestroyOnLoad;
        [SerializeField][HideInInspector]
        private List<LunarConsoleLegacyAction> m_actions;
    
        private void Awake()
        {
            if (!actionsEnabled)
            {
                Destroy(this);
            }
            
            if( m_dontDestroyOnLoad )
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Start()
        {
            if( actionsEnabled )
            {
                foreach (LunarConsoleLegacyAction action in m_actions)
                {
                    action.Register();
                }
            }
            else
            {
                Destroy(this);
            }
        }

        private void OnDestroy()
        {
            // Checks the same flag Start used, so actions are unregistered only when they could
            // have been registered.
            if( actionsEnabled )
            {
                foreach (LunarConsoleLegacyAction action in m_actions)
                {
                    action.Unregister();
                }
            }
        }

        public void AddAction(LunarConsoleLegacyAction action)
        {
            m_actions.Add(action);
        }
        
        public List<LunarConsoleLegacyAction> actions { get { return m_actions; }}
        private bool actionsEnabled { get { return LunarConsoleConfig.actionsEnabled; }}
    }
}
