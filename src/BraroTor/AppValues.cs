/*
 * Holds named string values in one static dictionary shared by the whole process. Looking up an
 * absent name returns an empty string, and setting a name either adds it or overwrites its old
 * value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraroTor
{
    public class AppValues
    {
        private static Dictionary<string, string> m_values = new Dictionary<string, string>();

        public static string GetValue(string name)
        {
            if (m_values.ContainsKey(name))
                return m_values[name];

            return string.Empty;
        }

        public static void SetValue(string name, string nvalue)
        {
            if (m_values.ContainsKey(name))            
                m_values[name] = nvalue;            
            else
                m_values.Add(name, nvalue);
        }
    }
}
