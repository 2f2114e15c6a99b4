/*
 * Ties an extension client's ID, version, button and window titles to one UI data record found by
 * ID. Prereq must succeed first, because each of these properties reads ExtUIData.
 */
using System.Linq;

using TelneVo.Data;
using TelneVo.Library;

namespace TelneVo.Extensions
{
    public class ExtClientExtUIDataBased : ExtClient
    {
        public ExtUIData ExtUIData { get; protected set; }

        public override string ID => ExtUIData.ID;

        public override string Version => ExtUIData.Version;

        public override string ButtonName
        {
            get
            {
                if (!ExtUIData.HasName())
                {
                    return ID;
                }
                return ExtUIData.Name;
            }
        }

        public override string WindowsTitle => ButtonName;

        protected ExtClientExtUIDataBased() : base()
        {
        }

        public override bool Prereq(string id)
        {
            if (!base.Prereq(id))
            {
                return false;
            }

            // No match leaves ExtUIData null, so Prereq fails. More than one match makes
            // SingleOrDefault throw.
            ExtUIData = base.ProgramData.SearchExtUIData("@" + id + "$").Values().SingleOrDefault();

            return ExtUIData != null;
        }
    }
}
