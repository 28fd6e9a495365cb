/*
 * Builds one XML document from a merge file and the input files it lists in MergeFile entries.
 * MergeElement entries name the element types to merge and give each a key of one or more
 * attribute names joined by '+'. For each input file, the children of each named element are
 * merged into the same element of the merge document, and children with equal keys are handled by
 * DuplicateAction. GetLastWriteTime gives the newest write time across the whole set, so callers
 * can tell when to reload.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Sollavo.Util.Configuration
{
	public class XmlMergeHelper
	{
		private XmlMergeHelper()
		{
		}

		public static XDocument Load(string xmlMergeFileName, DuplicateAction action = DuplicateAction.Exception)
		{
			XDocument xdocMerged = LoadXDoc(xmlMergeFileName);
			var xmlMergeElements = xdocMerged.Descendants("MergeElement");
			var xmlMergeFiles = xdocMerged.Descendants("MergeFile").Attributes("name");
			var mergeElementToKeyMap = new System.Collections.Generic.Dictionary<string, string>();

			foreach (var xelement in xmlMergeElements)
			{
				// A repeated MergeElement name makes Add throw, and an entry missing its name or
				// key attribute makes First throw.
				mergeElementToKeyMap.Add(xelement.Attributes("name").First().Value, xelement.Attributes("key").First().Value);
			}

			foreach (var fileEle in xmlMergeFiles)
			{
				var fileName = fileEle.Value;
				if (!Path.IsPathRooted(fileName))
				{
					fileName = Path.Combine(Path.GetDirectoryName(xmlMergeFileName), fileName);
				}

				if (File.Exists(fileName))
				{
					XDocument xdocInput = null;
					try
					{
						xdocInput = LoadXDoc(fileName);
					}
					catch (Exception)
					{
						// Any load failure, including unresolved variables raised through
						// LoadXDoc, drops this file without error.
						continue; // Skip this file
					}

					foreach (var mergeElement in mergeElementToKeyMap.Keys)
					{
						// Only the first matching element on each side is used; children of later
						// matches are not merged.
						var elementsToMerge = xdocInput.Descendants(mergeElement);
						// Create a root element in target file if it doesn't have it already
						var elementsNontarget = xdocMerged.Descendants(mergeElement);
						if (elementsToMerge != null && elementsToMerge.Count() > 0)
						{
							if (elementsNontarget == null || elementsNontarget.Count() == 0)
							{
								// Create an element with same element name as in the ignore dictionary
								var newElement = new XElement(mergeElement);
								xdocMerged.Root.Add(newElement);
								elementsNontarget = new XElement[] { newElement };
							}
							var newElements = elementsNontarget.First().Elements();
							switch (action)
							{
								case DuplicateAction.Ignore:
									// Union drops repeats by reference, then Distinct with the key
									// comparer keeps the first of each key, so existing children
									// win here.
									newElements = elementsNontarget.First().Elements().Union(elementsToMerge.First().Elements()).Distinct(new ElementComparer { KeyName = mergeElementToKeyMap[mergeElement] });
									break;
								case DuplicateAction.Override:
									// Incoming children are listed first, so they replace existing
									// children with the same key.
									newElements = elementsToMerge.First().Elements().Union(elementsNontarget.First().Elements()).Distinct(new ElementComparer { KeyName = mergeElementToKeyMap[mergeElement] });
									break;
								case DuplicateAction.Exception:
									// https://stackoverflow.com/questions/3319911/find-duplicates-in-xml
									newElements = elementsToMerge.First().Elements().Concat(elementsNontarget.First().Elements());

									// Every group beyond its first element is a duplicate, whether
									// the pair spans both files or sits within one.
									var groups = newElements.GroupBy(x => x, new ElementComparer { KeyName = mergeElementToKeyMap[mergeElement] });
									var duplicates = groups.SelectMany(g => g.Skip(1)); // Slect all but 1 item in each group
									if (duplicates.Count() > 0)
									{
										string[] keyNames = mergeElementToKeyMap[mergeElement].Split('+');
										if (keyNames.Length == 1)
										{
											var duplicateKeys = duplicates.Select(x => x.Attribute(keyNames[0]).Value).ToList();
											throw new ApplicationException(string.Format("Duplicates found in file {0} for element {1} with keys {2}", fileEle.Value, mergeElement, string.Join(",", duplicateKeys)));
										}
										else
											if (keyNames.Length == 2)
										{
											var duplicateKeys = duplicates.Select(x => x.Attribute(keyNames[0]).Value + x.Attribute(keyNames[1]).Value).ToList();
											throw new ApplicationException(string.Format("Duplicates found in file {0} for element {1} with keys {2}", fileEle.Value, mergeElement, string.Join(",", duplicateKeys)));
										}
									}
									break;
							}

							// ReplaceNodes copies newElements before removing the old children, so
							// the lazy query over those same children still yields them.
							elementsNontarget.First().ReplaceNodes(newElements);
						}
					}
				}
			}

			// NOTE: We can't use xdocMerged.Root.ToString() , because XAttributes are lost.

			return xdocMerged;
		}

		public static string LoadAsString(string xmlMergeFileName, DuplicateAction action = DuplicateAction.Exception)
		{
			XDocument xdocMerged = Load(xmlMergeFileName, action);

			XmlWriterSettings settings = new XmlWriterSettings()
			{
				CloseOutput = true,
				Encoding = Encoding.UTF8,
				Indent = true
			};
			using (var psw = new StringWriter())
			{
				using (var xtw = XmlWriter.Create(psw))
				{
					xdocMerged.WriteTo(xtw);
					xtw.Flush();
					return psw.GetStringBuilder().ToString();
				}
			}
		}

		/// <summary>
		/// Returns the newest write time of the merge file and each listed file that exists. The
		/// merge file is read without variable replacement, so MergeFile names are used as written.
		/// </summary>
		public static DateTime GetLastWriteTime(string xmlMergeFileName)
		{
			var mergeWriteTime = File.GetLastWriteTime(xmlMergeFileName);
			var xmlMergeFiles = XDocument.Load(xmlMergeFileName).Descendants("MergeFile").Attributes("name");
			foreach (var fileEle in xmlMergeFiles)
			{
				var fileName = fileEle.Value;
				if (!Path.IsPathRooted(fileName))
				{
					fileName = Path.Combine(Path.GetDirectoryName(xmlMergeFileName), fileName);
				}

				if (File.Exists(fileName))
				{
					var fileWriteTime = File.GetLastWriteTime(fileName);
					if (fileWriteTime > mergeWriteTime)
					{
						mergeWriteTime = fileWriteTime;
					}
				}
			}
			return mergeWriteTime;
		}

		/// <summary>
		/// Substitutes environment variables into the raw text before parsing, so unresolved names
		/// raise the exception from Replace.
		/// </summary>
		private static XDocument LoadXDoc(string fileName)
		{
			XDocument xdocInput = null;

			if (!File.Exists(fileName))
			{
				throw new Exceptions.UserVisibleException("A critical file is missing from the system: " + fileName);
			}

			using (var txtReader = new StreamReader(fileName))
			{
				string xmlContent = txtReader.ReadToEnd();
				if (ConfigEnvironment.Instance != null)
				{
					xmlContent = ConfigEnvironment.Instance.Replace(xmlContent);
				}
				using (var sr = new StringReader(xmlContent))
				{
					xdocInput = XDocument.Load(sr);
				}
			}

			return xdocInput;
		}

		/// <summary>
		/// On equal keys, Override keeps the incoming child, Ignore keeps the existing one, and
		/// Exception throws.
		/// </summary>
		public enum DuplicateAction
		{
			Override,
			Ignore,
			Exception
		}

		private class ElementComparer : System.Collections.Generic.IEqualityComparer<XElement>
		{
			public string KeyName { get; set; }

			/// <summary>
			/// Concatenates whichever key attributes are present, in key order: key id+lang with
			/// id=5 and lang=en gives 5en; null when none are present.
			/// </summary>
			private string getElementValue(XElement e)
			{
				var keyParts = KeyName.Split('+');
				string retval = null;
				foreach (var keyPart in keyParts)
				{
					var k = e.Attribute(keyPart);
					if (k != null)
					{
						if (retval == null)
						{
							retval = k.Value;
						}
						else
						{
							retval += k.Value;
						}
					}
				}
				return retval;
			}

			public bool Equals(XElement x, XElement y)
			{
				string xKey = getElementValue(x);
				string yKey = getElementValue(y);

				// Don't match null values
				return xKey != null && yKey != null && xKey == yKey;
			}

			public int GetHashCode(XElement obj)
			{
				string xKey = getElementValue(obj);

				if (xKey != null)
				{
					return xKey.GetHashCode();
				}
				else
				{
					return base.GetHashCode();
				}
			}
		}
	}
}
