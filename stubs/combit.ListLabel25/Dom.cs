// Stand-in for combit List & Label's project object model (combit.Reporting.Dom): a project
// file is read as XML <Project><Container Name><Table Name Static>…</Table></Container></Project>,
// its report containers and their tables can be copied, and Save writes the file back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace combit.Reporting.Dom
{
    public enum LlDomFileMode { Read, Write, ReadWrite, Open, Create }
    public enum LlDomAccessMode { ReadOnly, ReadWrite, ForceMode }
    public enum LlDomSettings { None, SearchAllDirsRead }

    public abstract class DomItem
    {
        internal XElement Element;
        public string Name => (string)Element.Attribute("Name");
        public void CopyFrom(DomItem source)
        {
            Element.ReplaceAll(source.Element.Attributes().Where(a => a.Name != "Static"), source.Element.Nodes());
        }
    }

    public class SubItemCollection
    {
        internal readonly XElement Container;
        internal SubItemCollection(XElement container) { Container = container; }
        public DomItem this[string name]
        {
            get
            {
                var e = Container.Elements("Table").FirstOrDefault(t => (string)t.Attribute("Name") == name);
                if (e == null) return null;
                return (bool?)e.Attribute("Static") == true ? (DomItem)new SubItemStaticTable(e) : new SubItemTable(e);
            }
        }
        internal XElement Insert(bool isStatic, int? index)
        {
            var e = new XElement("Table", new XAttribute("Static", isStatic));
            var tables = Container.Elements("Table").ToList();
            if (index.HasValue && index.Value < tables.Count) tables[index.Value].AddBeforeSelf(e);
            else Container.Add(e);
            return e;
        }
    }

    public class SubItemTable : DomItem
    {
        internal SubItemTable(XElement e) { Element = e; }
        public SubItemTable(SubItemCollection items) { Element = items.Insert(false, null); }
        public SubItemTable(SubItemCollection items, int index) { Element = items.Insert(false, index); }
    }

    public class SubItemStaticTable : DomItem
    {
        internal SubItemStaticTable(XElement e) { Element = e; }
        public SubItemStaticTable(SubItemCollection items) { Element = items.Insert(true, null); }
        public SubItemStaticTable(SubItemCollection items, int index) { Element = items.Insert(true, index); }
    }

    public class ObjectBase : DomItem
    {
    }

    public class ObjectReportContainer : ObjectBase
    {
        internal ObjectReportContainer(XElement e) { Element = e; }
        public SubItemCollection SubItems => new SubItemCollection(Element);
    }

    public class ProjectList : IDisposable
    {
        XDocument _doc;
        string _file;
        public ProjectList(ListLabel ll) { }

        /// <summary>
        /// The file mode, access mode and settings are ignored, so the file must already exist and
        /// hold XML. In List &amp; Label, the file mode decides whether an existing project is
        /// opened or a new one created.
        /// </summary>
        public void Open(string file, LlDomFileMode mode, LlDomAccessMode access, LlDomSettings settings)
        {
            _file = file;
            _doc = XDocument.Load(file);
        }

        public IEnumerable<ObjectBase> Objects =>
            _doc.Root.Elements("Container").Select(e => new ObjectReportContainer(e));

        public void Save() => _doc.Save(_file);
        public void Dispose() { }
    }
}
