namespace CalmeMex{

    using System.Xml;
    using System.Text.RegularExpressions;

    public class MergeControl
    {
        XmlDocument _domTemplate;
        /// <summary>
        /// Non-greedy, so "[[a]] [[b]]" yields two tokens, each group being an XPath evaluated
        /// against the context data.
        /// </summary>
        Regex _tokenExpression = new Regex(@"\[\[(.+?)\]\]");

        public MergeControl(XmlDocument domT)
        {
            _domTemplate = domT;
        }

        public MergeControl() { }

        void setTemplate(XmlDocument domT)
        {
            this._domTemplate = domT; 
        }

        public XmlDocument DoMerge(XmlElement tagInput)
        {
            XmlDocument domResult; 
            try
            {
                if (_domTemplate == null)
                {
                    throw new System.NullReferenceException
                        ("There is no Template document to merge into!");
                }
                domResult = new XmlDocument();
                // The template is imported with all descendants so merging never alters the
                // template document itself.
                domResult.AppendChild(domResult.ImportNode(_domTemplate.DocumentElement, true));
                processChunk(domResult.DocumentElement, tagInput);
            }
            catch(System.Exception expAll)
            {
                throw expAll; 
            }
            return domResult;
        }

        string queryMatch(Match m, XmlElement contextData)
        {
            XmlNode nodeMatch = contextData.SelectSingleNode(m.Groups[1].Value);
            // A token whose path matches nothing becomes an empty string; the first match is used
            // when several exist.
            return nodeMatch != null? nodeMatch.InnerText : "";
        }

        void processChunk(XmlElement tagSection, XmlElement contextData)
        {
            // Find all the text children of this element 
            XmlNodeList nlistText = tagSection.SelectNodes("./text()");
            for (int iloop = 0; iloop < nlistText.Count; iloop += 1)
            {
                string strContent = nlistText[iloop].InnerText;
                // Only direct text children are handled here; deeper text is reached by recursion.
                if (_tokenExpression.IsMatch(strContent))
                {
                    // If a token match is found then call a match evaluator using this element
                    strContent = _tokenExpression.Replace(strContent, m => queryMatch(m, contextData));
                    nlistText[iloop].InnerText = strContent;
                }
            }

            // Repeaters are skipped here because their content must be filled per data item, not
            // from the outer context.
            XmlNodeList nlistNonRepeater = tagSection.SelectNodes("*[not (@data-repeater)]");
            for (int iloop = 0; iloop < nlistNonRepeater.Count; iloop += 1)
            {
                processChunk((XmlElement)nlistNonRepeater[iloop], contextData);
            }

            // Look for repeaters
            XmlNodeList nlistRepeater = tagSection.SelectNodes("*[@data-repeater]");
            for (int iloop = 0; iloop < nlistRepeater.Count; iloop += 1)
            {
                string strRepeatQuery = ((XmlElement)nlistRepeater[iloop]).GetAttribute("data-repeater");

                // Move this yet to be repeated content into a document fragment
                nlistRepeater[iloop].Attributes.RemoveNamedItem("data-repeater");
                // The repeater's children are moved into a wrapper div in a fragment so the
                // element is emptied first; each copy is then filled from one data item and
                // appended back, leaving the element holding only merged copies.
                XmlDocumentFragment domFrag = tagSection.OwnerDocument.CreateDocumentFragment();
                domFrag.AppendChild(tagSection.OwnerDocument.CreateElement("div"));
                while (nlistRepeater[iloop].HasChildNodes)
                {
                    domFrag.FirstChild.AppendChild(nlistRepeater[iloop].RemoveChild(nlistRepeater[iloop].FirstChild));
                }

                // Select our data to repeat over during processing
                XmlNodeList nlistData = contextData.SelectNodes(strRepeatQuery);
                for (int iloopRep = 0; iloopRep < nlistData.Count; iloopRep += 1)
                {
                    // Bring this element out of being the child of a fragment
                    XmlElement elemFrag = (XmlElement)domFrag.FirstChild.CloneNode(true);
                    // Tokens inside a copy resolve against the current data item, not the outer
                    // context.
                    processChunk(elemFrag, (XmlElement)nlistData[iloopRep]);

                    // Add our AFTER each loop so our processing does not   
                    // read what was added in the last iteration
                    // Appending after processing keeps later iterations from cloning or filling
                    // copies already added. With three matching data items the element ends up
                    // holding three filled copies; with none it stays empty.
                    nlistRepeater[iloop].InnerXml += elemFrag.InnerXml;
                }


            }

        }
    }
}
