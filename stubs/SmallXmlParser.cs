// Stand-in for Mono's SmallXmlParser (Mono.Xml): a SAX-style callback parser, built here over
// System.Xml.XmlReader with DTDs prohibited. Malformed input throws XmlException.
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Mono.Xml
{
    public class SmallXmlParser
    {
        public interface IContentHandler
        {
            void OnStartParsing(SmallXmlParser parser);
            void OnEndParsing(SmallXmlParser parser);
            void OnStartElement(string name, IAttrList attrs);
            void OnEndElement(string name);
            void OnProcessingInstruction(string name, string text);
            void OnChars(string text);
            void OnIgnorableWhitespace(string text);
        }

        /// <summary>
        /// Mono's IAttrList also has IsEmpty, Names, Values and a GetValue that looks a value up by
        /// name; this stub offers only access by index.
        /// </summary>
        public interface IAttrList
        {
            int Length { get; }
            string GetName(int i);
            string GetValue(int i);
        }

        /// <summary>
        /// Malformed input raises XmlException here, where Mono's own parser raises its
        /// SmallXmlParserException.
        /// </summary>
        public void Parse(TextReader input, IContentHandler handler)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(input, settings))
            {
                handler.OnStartParsing(this);
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            string name = reader.Name;
                            bool empty = reader.IsEmptyElement;
                            handler.OnStartElement(name, new AttrList(reader));
                            if (empty)
                            {
                                handler.OnEndElement(name);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            handler.OnEndElement(reader.Name);
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            handler.OnChars(reader.Value);
                            break;
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace:
                            handler.OnIgnorableWhitespace(reader.Value);
                            break;
                        case XmlNodeType.ProcessingInstruction:
                        case XmlNodeType.XmlDeclaration:
                            handler.OnProcessingInstruction(reader.Name, reader.Value);
                            break;
                    }
                }
                handler.OnEndParsing(this);
            }
        }

        // The attributes of one element, copied out of the reader.
        private class AttrList : IAttrList
        {
            private readonly List<string> names = new List<string>();
            private readonly List<string> values = new List<string>();

            public AttrList(XmlReader reader)
            {
                while (reader.MoveToNextAttribute())
                {
                    names.Add(reader.Name);
                    values.Add(reader.Value);
                }
                reader.MoveToElement();
            }

            public int Length
            {
                get { return names.Count; }
            }

            public string GetName(int i)
            {
                return names[i];
            }

            public string GetValue(int i)
            {
                return values[i];
            }
        }
    }
}
