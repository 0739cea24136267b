using System;
using System.Collections.Generic;

namespace pelretix.Libs.Language
{
    /// <summary>
    /// One language table: its locale (e.g. "ja-JP"), the name shown for it, and its texts by key.
    /// </summary>
    public class DisplayString
    {
        internal DisplayString(String locale, String name, Dictionary<String, String> items)
        {
            Locale = locale;
            Name = name;
            Items = items;
        }

        public String Locale { get; private set; }

        public String Name { get; private set; }

        public Dictionary<String, String> Items { get; private set; }
    }
}
