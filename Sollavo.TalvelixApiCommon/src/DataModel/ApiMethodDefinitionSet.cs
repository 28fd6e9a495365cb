/*
 * A dictionary of method definitions with two linear, case-insensitive searches over its values
 * that ignore the dictionary keys; each search returns the first match in enumeration order, or
 * null if none matches.
 */
using System;
using System.Collections.Generic;

using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixApiCommon.DataModel
{

    public class ApiMethodDefinitionSet: Dictionary<string, ApiMethodDefinition>
    {

        public ApiMethodDefinitionSet(int capacity) : base(capacity) { }
        public ApiMethodDefinitionSet() : base() { }

        public ApiMethodDefinition findDataDefinitionSet(string methodName)
        {
            ApiMethodDefinition foundDefinition = null;

            foreach (ApiMethodDefinition definition in Values)
            {

                // A definition matches on MethodName, Alias, DisplayName or Namespace. DisplayName
                // falls back to Namespace, so its non-empty check passes whenever Namespace is
                // set.
                if (definition.MethodName.Equals(methodName, StringComparison.InvariantCultureIgnoreCase) ||
                    (!String.IsNullOrEmpty(definition.Alias) && definition.Alias.Equals(methodName, StringComparison.InvariantCultureIgnoreCase)) ||
                    (!String.IsNullOrEmpty(definition.DisplayName) && definition.DisplayName.Equals(methodName, StringComparison.InvariantCultureIgnoreCase)) ||
                    (!String.IsNullOrEmpty(definition.Namespace) && definition.Namespace.Equals(methodName, StringComparison.InvariantCultureIgnoreCase)) )
                {
                    foundDefinition = definition;
                    break;
                }
            }

            return foundDefinition;
        }

        public ApiMethodDefinition findDataDefinitionSetByNamespace(string namespaceName)
        {
            ApiMethodDefinition foundDefinition = null;

            foreach (ApiMethodDefinition definition in Values)
            {

                // Matches on Namespace alone; definitions without a namespace are skipped.
                if (!String.IsNullOrEmpty(definition.Namespace) && definition.Namespace.Equals(namespaceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    foundDefinition = definition;
                    break;
                }
            }

            return foundDefinition;
        }

    }

 }
