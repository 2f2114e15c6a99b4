/*
 * Groups bit boxes into tabs and rows through the generic UIBoxLayout, and adds a filter that
 * keeps only the general-type boxes of a sequence.
 */
namespace TelneVo.Extensions
{
    using System.Collections.Generic;
    using System.Linq;
    using TelneVo.Data;
    using TelneVo.Library;

    public static class BitBoxExtension
    {
        /// <summary>
        /// Lazily keeps the elements that are non-null GeneralTypeBitBox instances and casts them,
        /// so other box types are dropped rather than failing the cast.
        /// </summary>
        public static IEnumerable<GeneralTypeBitBox> GeneralType(this IEnumerable<BitBox> sources)
        {
            return sources.Where(_source => _source != null && _source is GeneralTypeBitBox).Cast<GeneralTypeBitBox>();
        }
    }

    public class BitBoxLayout : UIBoxLayout<BitBoxLayoutTab, BitBoxLayoutRow, BitBox>
    {
        public void AddBitBox(BitBox bitBox)
        {
            AddUIBox(bitBox.Property, bitBox);
        }
    }

    public class BitBoxLayoutTab : UIBoxLayout<BitBoxLayoutTab, BitBoxLayoutRow, BitBox>.Tab
    {
        /// <summary>
        /// Flattens every row's boxes and applies Visible on each read, so NotEmpty reflects the
        /// visibility at the moment it is asked.
        /// </summary>
        public IEnumerable<BitBox> VisibleBitBoxes { get { return Rows.SelectMany(_row => _row.BitBoxes).Visible(); } }
        public bool NotEmpty { get { return VisibleBitBoxes.NotEmpty(); } }

        public BitBoxLayoutTab() : base(null) { }
    }

    public class BitBoxLayoutRow : UIBoxLayout<BitBoxLayoutTab, BitBoxLayoutRow, BitBox>.Row
    {
        public IEnumerable<BitBox> BitBoxes { get { return UIBoxes.OfType<BitBox>(); } }

        public BitBoxLayoutRow() : base() { }
    }
}
