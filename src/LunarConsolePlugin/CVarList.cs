using System;
using System.Collections;
using System.Collections.Generic;
using LunarConsolePluginInternal;

namespace LunarConsolePlugin
{
    /// <summary>
    /// Represents container of constant variables that can be used with Lunar Console.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CVarContainerAttribute : Attribute
    {
    }

    /// <summary>
    /// Keeps insertion order in the list and id lookup in the dictionary; every change must update
    /// both.
    /// </summary>
    public class CVarList : IEnumerable<CVar>
    {
        private readonly List<CVar> m_variables;
        private readonly Dictionary<int, CVar> m_lookupById;

        public CVarList()
        {
            m_variables = new List<CVar>();
            m_lookupById = new Dictionary<int, CVar>();
        }

        /// <summary>
        /// Adds new variable to collection
        /// </summary>
        public void Add(CVar variable)
        {
            m_variables.Add(variable);
            // Ids must be unique: Dictionary.Add throws ArgumentException on a duplicate.
            m_lookupById.Add(variable.Id, variable);
        }

        /// <summary>
        /// Removes variable of specified id
        /// </summary>
        public bool Remove(int id)
        {
            CVar variable;

            if (m_lookupById.TryGetValue(id, out variable))
            {
                m_lookupById.Remove(id);
                // List.Remove drops the first equal entry with a linear scan.
                m_variables.Remove(variable);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns variable of specified id
        /// </summary>
        public CVar Find(int id)
        {
            CVar variable;
            return m_lookupById.TryGetValue(id, out variable) ? variable : null;
        }

        /// <summary>
        /// Returns variable with specified name
        /// </summary>
        public CVar Find(string name)
        {
            // Linear scan in insertion order; returns the first case-sensitive match, or null if
            // none.
            foreach (CVar variable in m_variables)
            {
                if (variable.Name == name)
                {
                    return variable;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes all variables
        /// </summary>
        public void Clear()
        {
            m_variables.Clear();
            m_lookupById.Clear();
        }

        /// <summary>
        /// Enumerates in insertion order; changing the list meanwhile throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<CVar> GetEnumerator()
        {
            return m_variables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_variables.GetEnumerator();
        }

        public int Count { get { return m_variables.Count; } }
    }
}
