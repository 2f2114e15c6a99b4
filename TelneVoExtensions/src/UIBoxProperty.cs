/*
 * Reads a UI box's display settings from the named children of one data item. Each setting keeps
 * its default when the item or that child is absent.
 */
using TelneVo.Data;
using TelneVo.Library;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions
{
    public class UIBoxProperty
    {
        public const string Key = "PROP";

        public Slave Slave { get; private set; }

        public bool Invisible { get; private set; }
        public int AutoRead { get; private set; }

        public int Version { get; private set; }
        public string Name { get; private set; }
        public string Tab { get; private set; }
        public AttrCollection TabAttrs => m_TabAttrs;
        public string Cell { get; private set; }

        private AttrCollection m_TabAttrs = new AttrCollection("TABATTR", null);

        /// <summary>
        /// A null item leaves every default in place: no slave, visible, AutoRead 0, Version -1 and
        /// empty strings.
        /// </summary>
        internal UIBoxProperty(ExtUIDataItem extUIDataItem)
        {
            Slave = null;
            Invisible = false;
            AutoRead = 0;
            Version = -1;
            Name = "";
            Tab = "";
            Cell = "";

            if (extUIDataItem != null)
            {
                Slave = extUIDataItem.Site.DefaultSlave;

                // A missing INVISIBLE child gives null, and StringToBool then falls back to false,
                // so the box stays visible.
                Invisible = extUIDataItem.ValueOrDefaultOfChild("INVISIBLE", null).StringToBool(false);
                // Each lookup below passes the value set above as its default, so an absent child
                // leaves that value unchanged.
                AutoRead = extUIDataItem.Int32ValueOrDefaultOfChild("AUTOREAD", AutoRead);
                Version = extUIDataItem.Int32ValueOrDefaultOfChild("VER", Version);
                Name = extUIDataItem.ValueOrDefaultOfChild("NAME", Name);
                Tab = extUIDataItem.ValueOrDefaultOfChild("TAB", Tab);
                Cell = extUIDataItem.ValueOrDefaultOfChild("CELL", Cell);
                {
                    // A TABATTR child, if present, has its double quotes trimmed and its
                    // comma-separated values parsed into m_TabAttrs.
                    if (extUIDataItem[m_TabAttrs.Name] is { } ei)
                    {
                        m_TabAttrs.ParseNameableValues(ei.Value.TrimDoubleQutoes().ParseCommaed(), true);
                    }
                }
            }
        }
    }
}
