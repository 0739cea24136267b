using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace pelretix.Libs.Language
{
    /// <summary>
    /// The language tables of one group. A table is an XML file of this layout:
    /// <code>
    /// &lt;DisplayString group="{group id}" locale="en-US" name="English"&gt;
    ///   &lt;Item key="menu_Start"&gt;Start&lt;/Item&gt;
    /// &lt;/DisplayString&gt;
    /// </code>
    /// A table whose group is not this group's id is not loaded.
    /// </summary>
    public class DisplayStringGroup
    {
        private readonly String _groupId;

        public DisplayStringGroup(String groupId)
        {
            _groupId = groupId;
            DisplayStringList = new List<DisplayString>();
        }

        /// <summary>
        /// The loaded tables, in the order they were loaded.
        /// </summary>
        public List<DisplayString> DisplayStringList { get; private set; }

        /// <summary>
        /// Loads the manifest resource of that name from the first assembly loaded in the process
        /// that holds it.
        /// </summary>
        public void LoadDisplayStringFromEmbeddedResource(String name)
        {
            foreach(Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                using(Stream stream = assembly.GetManifestResourceStream(name))
                {
                    if(stream != null)
                    {
                        Load(XDocument.Load(stream));
                        return;
                    }
                }
            }
        }

        public void LoadDisplayStringFromFile(String path)
        {
            Load(XDocument.Load(path));
        }

        /// <summary>
        /// The table of that locale; for any other locale, the table loaded first.
        /// </summary>
        public DisplayString GetDisplayString(String locale)
        {
            return DisplayStringList.FirstOrDefault(ds => ds.Locale == locale) ?? DisplayStringList.FirstOrDefault();
        }

        private void Load(XDocument document)
        {
            XElement root = document.Root;
            if((String)root.Attribute("group") != _groupId)
            {
                return;
            }
            Dictionary<String, String> items = root.Elements("Item").ToDictionary(item => (String)item.Attribute("key"), item => item.Value);
            DisplayStringList.Add(new DisplayString((String)root.Attribute("locale"), (String)root.Attribute("name"), items));
        }
    }
}
