using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.Util.Configuration.DataModel
{
    /// <summary>A name and the value that replaces %Name% in config files.</summary>
    public class Variable
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// One level of the environment hierarchy: its variables, and child levels that inherit them
    /// (a child's own variable of the same name wins).
    /// </summary>
    public class EnvironmentHierarchyBase
    {
        private List<Variable> m_variables = new List<Variable>();
        private List<EnvironmentHierarchyBase> m_levels = new List<EnvironmentHierarchyBase>();

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlElement("Variable")]
        public List<Variable> Variables { get { return m_variables; } set { m_variables = value ?? new List<Variable>(); } }

        [XmlElement("Environment")]
        public List<EnvironmentHierarchyBase> Levels { get { return m_levels; } set { m_levels = value ?? new List<EnvironmentHierarchyBase>(); } }

        [XmlIgnore]
        public EnvironmentHierarchyBase Parent { get; set; }

        /// <summary>Links each level to its parent and gives it the variables it inherits.</summary>
        public void PerformPostSerialisationProcessing()
        {
            foreach (EnvironmentHierarchyBase level in m_levels)
            {
                level.Parent = this;
                foreach (Variable inherited in m_variables)
                {
                    if (!level.m_variables.Exists(v => v.Name == inherited.Name))
                        level.m_variables.Add(inherited);
                }
                level.PerformPostSerialisationProcessing();
            }
        }

        /// <summary>The level named by a dotted path of level names below this one ("a.b"), or null.</summary>
        public EnvironmentHierarchyBase GetHierarchyLevelByNamespace(string environmentNamespace)
        {
            EnvironmentHierarchyBase level = this;
            foreach (string name in environmentNamespace.Split('.'))
            {
                level = level.m_levels.Find(l => String.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
                if (level == null) return null;
            }
            return level;
        }
    }

    /// <summary>The root of an environment config file.</summary>
    [XmlRoot("EnvironmentConfig")]
    public class EnvironmentConfig : EnvironmentHierarchyBase
    {
    }

    /// <summary>The process's own environment variables, used when no environment config is loaded.</summary>
    public class Environment : EnvironmentHierarchyBase
    {
        public Environment()
        {
            foreach (System.Collections.DictionaryEntry entry in System.Environment.GetEnvironmentVariables())
            {
                Variables.Add(new Variable { Name = (string)entry.Key, Value = (string)entry.Value });
            }
        }
    }

    /// <summary>
    /// EnvironmentIdentificationConfig.xml: the system variable that holds the environment
    /// config's path, and the namespace of this application's level.
    /// </summary>
    [XmlRoot("EnvironmentIdentificationConfig")]
    public class EnvironmentIdentificationConfig
    {
        public string EnvironmentConfigPathSystemVariable { get; set; }
        public string EnvironmentNamespace { get; set; }
    }

    public class EnvironmentConfigException : Exception
    {
        public EnvironmentConfigException(string message) : base(message) { }
        public EnvironmentConfigException(string message, Exception innerException) : base(message, innerException) { }
    }
}
