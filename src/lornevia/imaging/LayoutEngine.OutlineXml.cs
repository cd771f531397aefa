using lornevia.xml;
using System;
using System.Collections;
using System.IO;

namespace lornevia.imaging {
    public partial class LayoutEngine {
        public partial class Outline {
            /// <summary>
            /// Takes either form of a layout: the description text (or its "CxR/inset" shorthand)
            /// or the XML that toXmlString writes.
            /// </summary>
            public Outline(String config) {
                beads = new ArrayList();
                String description = convert(config);
                if(description.StartsWith(("<"))) {
                    read(new XmlReader(new java.io.StringReader(description)));
                } else {
                    new Parser(beads, description).parse();
                }
            }

            /// <summary>
            /// Each element is a bead; a child takes its parent's inset unless it names its own,
            /// as in the text form, and a container's count is fixed when its end tag is read.
            /// </summary>
            private void read(XmlReader rdr) {
                Stack open = new Stack();
                int inset = 0;
                while(rdr.read()) {
                    if(rdr.nodeType() == XmlNodeType.Element) {
                        Bead b = new Bead(BeadType.parse(rdr.name()), open.Count == 0 ? inset : ((Bead) beads[(int) open.Peek()]).inset);
                        int node = beads.Count;
                        beads.Add(b);
                        bool empty = rdr.isEmptyElement();
                        if(rdr.moveToAttribute(("span"))) {
                            b.span(rdr.value());
                        }
                        if(rdr.moveToAttribute(("inset"))) {
                            b.inset = Convert.ToInt32(rdr.value());
                        }
                        if(rdr.moveToAttribute(("name")) && b.type == BeadType.CELL) {
                            b.cell = rdr.value();
                        }
                        rdr.moveToElement();
                        if(!empty) {
                            open.Push(node);
                        }
                    } else if(rdr.nodeType() == XmlNodeType.EndElement) {
                        int node = (int) open.Pop();
                        ((Bead) beads[node]).count = beads.Count - node;
                    }
                }
                rdr.close();
            }

            public virtual String toXmlString() {
                java.io.StringWriter sw = new java.io.StringWriter();
                XmlWriter wrt = new XmlWriter(sw);
                write(wrt, 0, 0);
                wrt.close();
                return sw.ToString();
            }

            public override String ToString() {
                StringWriter wrt = new StringWriter();
                write(wrt, 0, 0, 0);
                return wrt.ToString();
            }
        }
    }
}
