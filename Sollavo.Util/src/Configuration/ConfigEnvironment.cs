/*
 * Replaces delimited variable names in text (%Name% by default) with values from one level of an
 * environment hierarchy, then reports any delimited names still left. The hierarchy is either an
 * empty DataModel.Environment or, through the third constructor, the level found in an environment
 * config file whose path is held in a machine-level system variable. Config.load and
 * XmlMergeHelper.LoadXDoc use the static Instance only when it is set, so it must be assigned
 * before config files load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sollavo.Util.Configuration.DataModel;
using Sollavo.Util.Serialization;

namespace Sollavo.Util.Configuration
{
	public class ConfigEnvironment
	{
		/// <summary>
		/// Stays null until a caller assigns Instance; while null, the config loaders skip
		/// substitution.
		/// </summary>
		private static ConfigEnvironment s_instance = null;
		private EnvironmentHierarchyBase m_environment = null;
		private char m_delimiter = '%';

		public ConfigEnvironment()
		{
			m_environment = new DataModel.Environment();
		}

		public ConfigEnvironment(char delimiter)
		{
			m_delimiter = delimiter;
			m_environment = new DataModel.Environment();
		}

		/// <summary>
		/// m_environment keeps its null initial value here, so the lookup loop in
		/// initialiseEnvironmentConfig runs; the delimiter stays '%'.
		/// </summary>
		public ConfigEnvironment(EnvironmentIdentificationConfig environmentIdentificationConfig, string environmentNamespaceOverride = null)
		{
			initialiseEnvironmentConfig(environmentIdentificationConfig, environmentNamespaceOverride);
		}

		#region Properties

		public static ConfigEnvironment Instance
		{
			get { return s_instance; }
			set { s_instance = value; }
		}

		public EnvironmentHierarchyBase Environment
		{
			get { return m_environment; }
		}

		#endregion

		#region Public Methods

		public string Replace(string input)
		{
			return Replace(input, false);
		}

		/// <summary>
		/// Known variables are substituted first, then the result is scanned line by line, so a
		/// delimiter pair is matched only within one line. Each name still enclosed is collected
		/// once in a SortedList, which gives a sorted list of missing names. When the exception is
		/// suppressed, the partly substituted text is returned.
		/// </summary>
		public string Replace(string input, bool supressMissingVarException)
		{
			string retval = replaceVariables(input, Environment.Variables);

			var reader = new StringReader(retval);
			var line = reader.ReadLine();
			SortedList<string, string> missingVariables = new SortedList<string, string>();
			while (line != null)
			{
				findVariables(line, missingVariables);
				line = reader.ReadLine();
			}

			if (!supressMissingVarException)
			{
				if (missingVariables.Count > 0)
				{
					MissingEnvironmentVariableException variablesNotFoundException = new MissingEnvironmentVariableException();
					string[] missing = new string[missingVariables.Count];
					missingVariables.Values.CopyTo(missing, 0);
					variablesNotFoundException.MissingVariables = missing;
					throw variablesNotFoundException;
				}
			}

			return retval;
		}

		#endregion

		#region Private Methods

		private void initialiseEnvironmentConfig(EnvironmentIdentificationConfig environmentIdentificationConfig, string environmentNamespaceOverride = null)
		{
			try
			{
				string environmentConfigPath = System.Environment.GetEnvironmentVariable(environmentIdentificationConfig.EnvironmentConfigPathSystemVariable, EnvironmentVariableTarget.Machine);
				if (!string.IsNullOrEmpty(environmentConfigPath))
				{
					EnvironmentConfig environmentConfig = ObjectXmlSerializationHelper<DataModel.EnvironmentConfig>.load(environmentConfigPath);
					environmentConfig.PerformPostSerialisationProcessing();

					// Lookup env namespace
					string environmentNamespace = string.IsNullOrEmpty(environmentNamespaceOverride) ? environmentIdentificationConfig.EnvironmentNamespace : environmentNamespaceOverride;
					// Walks up the dotted namespace until a level matches: for A.B.C it tries
					// A.B.C, then A.B, then A, and throws if A has no match.
					while (m_environment == null)
					{
						m_environment = environmentConfig.GetHierarchyLevelByNamespace(environmentNamespace);
						if (m_environment == null)
						{
							// Remove child level (progressively) if namespace wasn't found
							if (environmentNamespace.IndexOf('.') != -1)
							{
								environmentNamespace = environmentNamespace.Substring(0, environmentNamespace.LastIndexOf('.'));
							}
							else
							{
								throw new DataModel.EnvironmentConfigException("Namespace not found");
							}
						}
					}

					// Log info
					EnvironmentConfigHelper.LogConfigurationInfo(string.Format("*** EnvironmentConfig Information Start ***\nPath: {0}\nNamespace: {1}\nVariables:\n{2}\n*** EnvironmentConfig Information End ***",
						environmentConfigPath,
						environmentNamespace,
						buildEnvironmentVariableInfoString()));

				}
				else
				{
					throw new DataModel.EnvironmentConfigException(string.Format("Missing system variable '{0}'", environmentIdentificationConfig.EnvironmentConfigPathSystemVariable));
				}
			}
			catch (Exception ex)
			{
				// Every failure, including the two thrown above, is wrapped here with the cause as
				// inner exception; the message names the configured namespace, not the override.
				throw new DataModel.EnvironmentConfigException(string.Format("Error occurred while initialising environment for '{0}'", environmentIdentificationConfig.EnvironmentNamespace), ex);
			}
		}

		private string buildEnvironmentVariableInfoString()
		{
			StringBuilder retval = new StringBuilder();
			if (m_environment != null)
			{
				foreach (Variable v in m_environment.Variables)
				{
					retval.AppendFormat("\t{0} = {1}\n", v.Name, v.Value);
				}
			}

			return retval.ToString();
		}

		/// <summary>
		/// Pairs delimiters from left to right: a%X%b%Y% adds X and Y. A lone unmatched delimiter
		/// ends the scan, so 50% adds nothing. Returns true only if a new name was added.
		/// </summary>
		private bool findVariables(string text, IDictionary<string, string> variables)
		{
			bool variablesFound = false;

			if (!string.IsNullOrEmpty(text))
			{
				int varStart = text.IndexOf(m_delimiter);
				while (varStart > -1)
				{
					int varEnd = text.IndexOf(m_delimiter, varStart + 1);
					if (varEnd > -1)
					{
						string varName = text.Substring(varStart + 1, varEnd - varStart - 1);

						// Add variable name to table
						if (!variables.ContainsKey(varName))
						{
							variables.Add(varName, varName);
							variablesFound = true;
						}

						varStart = text.IndexOf(m_delimiter, varEnd + 1);
					}
					else
					{
						varStart = -1;
					}
				}
			}

			return variablesFound;
		}

		/// <summary>
		/// Replaces in list order on the already updated text, so a value containing %Other% is
		/// expanded only if Other comes later in the list.
		/// </summary>
		private string replaceVariables(string text, List<Variable> variables)
		{
			string updatedText = text;

			foreach (Variable v in variables)
			{
				updatedText = updatedText.Replace(m_delimiter + v.Name  + m_delimiter, v.Value);
			}

			return updatedText;
		}

		#endregion
	}
}
