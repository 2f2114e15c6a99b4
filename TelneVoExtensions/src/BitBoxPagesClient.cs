using System.Linq;

using TelneVo.Library;

namespace TelneVo.Extensions;

/// <summary>
/// The register pages of an ext-UI table "EXTUI@id" whose sections are bit boxes (STATUS_BIT,
/// CONTROL_REG, INTERRUPT_BIT ...): one tab per TAB name, built when the client is attached.
/// </summary>
public class BitBoxPagesClient : ExtClientExtUIDataBasedBitBoxAddable
{
    public BitBoxPagesClient()
    {
    }

    /// <summary>
    /// Serves only tables that hold at least one bit box section, so other clients' tables stay
    /// with them.
    /// </summary>
    public override bool Prereq(string id)
    {
        return base.Prereq(id) && ExtUIData.Any(_kvp => BitBoxInfos.Any(_info => _kvp.Key.RegexMatchSuccess(_info.Item2)));
    }

    public override void Initialize()
    {
        base.Initialize();

        this.SuspendLayout();
        LayoutBitBoxes();
        CreateBitBoxTabPages(this);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
