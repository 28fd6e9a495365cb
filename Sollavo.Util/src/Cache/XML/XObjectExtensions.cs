/*
 * Builds an absolute XPath for an XML attribute or node by recursing up through its parents and
 * numbering each step by its position among earlier siblings of the same kind.
 */
using System.Linq;
using System.Xml.Linq;

namespace Sollavo.Util.Cache.XML
{
    public static class XObjectExtensions
    {
        /// <summary>
        /// The absolute XPath of a node or attribute, each element step with its position among
        /// same-named siblings: /root[1]/item[2]/@id, /root[1]/item[2]/text()[1].
        /// </summary>
        public static string GetXPath(this XObject xobj)
        {
            XAttribute attribute = xobj as XAttribute;
            if (attribute != null)
                return attribute.Parent.GetXPath() + "/@" + attribute.Name.LocalName;

            XNode node = xobj as XNode;
            if (node == null || node is XDocument) return string.Empty;

            string parent = node.Parent != null ? node.Parent.GetXPath() : string.Empty;
            XElement element = node as XElement;
            if (element != null)
            {
                // Counts only earlier siblings with the same name, and XPath positions start at 1.
                // For example, the third child element that is the second <item> gets item[2].
                int position = element.ElementsBeforeSelf().Count(e => e.Name == element.Name) + 1;
                return string.Format("{0}/{1}[{2}]", parent, element.Name.LocalName, position);
            }
            string step = node is XText ? "text()" : node is XComment ? "comment()" : "processing-instruction()";
            // Earlier sibling nodes of the same runtime type are counted. The document node gives
            // the empty prefix, so a root element yields /root[1].
            int index = node.NodesBeforeSelf().Count(n => n.GetType() == node.GetType()) + 1;
            return string.Format("{0}/{1}[{2}]", parent, step, index);
        }
    }
}
