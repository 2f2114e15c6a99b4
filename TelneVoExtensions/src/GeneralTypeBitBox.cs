/*
 * Builds a three-column table (name, value, meaning) with one line per connected bit tuple.
 * Initialize parses each unnamed item into a bit group and hands it to ConnectBits, then
 * InstallBitsPanel makes a BitLine for each entry of BitTuples. UpdateBitsPanel copies buffer
 * values into every line's controls. A user edit travels from the control through
 * BitLine.ValueEdited to onBitLineValueEdited, which stores it in the tuple's buffer. While a line
 * is being refreshed, m_Updating stops the control's change events from coming back as edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Library.GUI;
using static TelneVo.Data.ProgramData;

namespace TelneVo.Extensions;

/// <summary>
/// A box of bits shown one per line: name, value and the value's meaning. A bit the box may write
/// gets an editor (a check box for one bit, a list for described values, a number otherwise); an
/// edit goes to the bit's buffer and reaches the device with Write or Write Burst.
/// </summary>
public class GeneralTypeBitBox : BitBox
{
    /// <summary>
    /// Filled by InstallBitsPanel in BitTuples order; UpdateBitsPanel refreshes every entry.
    /// </summary>
    private List<BitLine> m_BitLines = new List<BitLine>();

    protected GeneralTypeBitBox(bool? supportsRead, bool? supportsWrite, bool? supportsReset, UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems, bool? supportsReadBurst, bool? supportsWriteBurst)
        : base(supportsRead, supportsWrite, supportsReset, property, extUIDataItems, supportsReadBurst, supportsWriteBurst)
    {
    }

    /// <summary>
    /// Each unnamed item is a bit, e.g. "[CONFIG.AEN]", or bits set together, e.g.
    /// "[VALRTTH.VMAX|VALRTTH.VMIN]", with an optional NAME=display name; without one the bit's
    /// description is shown. Errors are collected so every item is tried before they are thrown
    /// together.
    /// </summary>
    protected override void Initialize(IEnumerable<ExtUIDataItem> extUIDataItems)
    {
        var exceptions = new List<Exception>();

        foreach (var extUIDataItem in extUIDataItems.NoNamed())
        {
            try
            {
                // An item with children keeps its bit in the first child and its options, such as
                // NAME, among the children; an item without children is the bit itself.
                var bitItem = extUIDataItem.HasChildren() ? extUIDataItem[0] : extUIDataItem;
                var bits = bitItem.ValueToBitGroup();
                // A bit text that matches no bit fails only this item; the loop goes on to the
                // others.
                if (bits.Length == 0)
                    throw Exceptions.New<FormatException>("\"{0}\" bit is not found.", bitItem.Value);

                // With no NAME option, the "$BITDESC" marker is stored, and BitLine.displayName
                // later turns it into the head bit's description or name.
                var displayName = extUIDataItem.Children.NamedSingle("NAME");
                ConnectBits(bits, displayName == null ? "$BITDESC" : displayName.Value);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        // If any item failed, this throws before InstallBitsPanel, so no panel is built.
        exceptions.ThrowIfNotEmpty();

        InstallBitsPanel();
    }

    /// <summary>
    /// Builds one line per connected bit tuple.
    /// </summary>
    protected void InstallBitsPanel()
    {
        var tablePanel = new Library.GUI.TableLayoutPanel();

        tablePanel.SuspendLayout();
        // The name and value columns fit their contents, and the meaning column takes the
        // remaining width.
        tablePanel.ColumnCount = 3;
        tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        tablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

        foreach (var bitTuple in BitTuples)
        {
            // A line is editable only if the box and every bit of the tuple allow plain writes, or
            // the box and every bit allow burst writes. For example, a writeable box with one
            // read-only bit and no burst support gives a read-only line.
            var line = new BitLine(bitTuple, (Writeable && bitTuple.Bits.All(_bit => _bit.Writeable))
                || (WriteBurstable && bitTuple.Bits.All(_bit => _bit.WriteBurstable)));
            line.ValueEdited += onBitLineValueEdited;
            ToolTip.SetToolTip(line.NameLabel, line.TipText);

            tablePanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            // RowCount serves as the index of the row being filled and is increased only after its
            // three controls are placed.
            tablePanel.Controls.Add(line.NameLabel, 0, tablePanel.RowCount);
            tablePanel.Controls.Add(line.ValueControl, 1, tablePanel.RowCount);
            tablePanel.Controls.Add(line.MeaningLabel, 2, tablePanel.RowCount);
            tablePanel.RowCount++;

            m_BitLines.Add(line);
        }

        // A final 100% row keeps the lines packed at the top.
        tablePanel.RowCount++;
        tablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

        InstallBitsPanel(tablePanel);

        // Layout was suspended while the rows were added, so it is worked out once here.
        tablePanel.ResumeLayout(false);
        tablePanel.PerformLayout();
    }

    protected override void UpdateBitsPanel()
    {
        m_BitLines.ForEach(_line => _line.Update());
    }

    private void onBitLineValueEdited(object sender, EventArgs e)
    {
        // Only BitLine raises ValueEdited, and it passes itself as the sender.
        var line = (BitLine)sender;

        // The new value goes to the buffer only; Write sends it to the device.
        line.BitTuple.IntValue = line.EditedValue;
    }

    /// <summary>
    /// The controls of one bit tuple.
    /// </summary>
    private class BitLine
    {
        /// <summary>
        /// True while Update writes into the value control, so onEdited ignores the change events
        /// this causes.
        /// </summary>
        private bool m_Updating;

        public event EventHandler ValueEdited;

        public BitTuple BitTuple { get; private set; }
        public Label NameLabel { get; private set; }
        public Control ValueControl { get; private set; }
        public Label MeaningLabel { get; private set; }

        public string TipText
        {
            get
            {
                var head = BitTuple.Bits.First();
                // The tip is built from the head bit only: its full ID, description and long
                // description, one per line.
                return MyString.New(head.FullID, Environment.NewLine, head.Description, Environment.NewLine, head.LongDescription);
            }
        }

        /// <summary>
        /// Reads the value from whichever editor the constructor made; a read-only label has no
        /// value of its own, so the buffer value is returned.
        /// </summary>
        public int EditedValue
        {
            get
            {
                switch (ValueControl)
                {
                    case System.Windows.Forms.CheckBox checkBox: return checkBox.Checked ? 1 : 0;
                    // Every combo item is a KeyValuePair<int, string>, either from describedValues
                    // or added by Update.
                    case System.Windows.Forms.ComboBox comboBox: return ((KeyValuePair<int, string>)comboBox.SelectedItem).Key;
                    case IntegerUpDown upDown: return upDown.Value;
                    default: return BitTuple.IntValue;
                }
            }
        }

        /// <summary>
        /// The editor is chosen from the head bit alone: a label when not editable, a check box for
        /// one bit, a list when values are described, otherwise a hex number box.
        /// </summary>
        public BitLine(BitTuple bitTuple, bool editable)
        {
            BitTuple = bitTuple;
            var head = bitTuple.Bits.First();

            NameLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = displayName(bitTuple, head) };
            MeaningLabel = new Label { AutoSize = true, Anchor = AnchorStyles.Left, ForeColor = MaximColors.MainText };

            if (!editable)
            {
                ValueControl = new Label { AutoSize = true, Anchor = AnchorStyles.Left, Font = LookAndFeel.CommonFont.Monospace(9, FontStyle.Regular) };
            }
            else if (head.BitLength == 1)
            {
                var checkBox = new Library.GUI.CheckBox { AutoSize = true, Anchor = AnchorStyles.Left };
                checkBox.CheckedChanged += onEdited;
                ValueControl = checkBox;
            }
            else if (describedValues(head).Any())
            {
                // DropDownList allows only listed values, and DisplayMember shows the "key =
                // description" text.
                var comboBox = new Library.GUI.ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Left, Width = 140 };
                comboBox.DisplayMember = "Value";
                comboBox.Items.AddRange(describedValues(head).Cast<object>().ToArray());
                comboBox.SelectedIndexChanged += onEdited;
                ValueControl = comboBox;
            }
            else
            {
                var upDown = new IntegerUpDown { Anchor = AnchorStyles.Left, Width = 80, Hexadecimal = true };
                // For 4 bits, signed gives -8 to 7 and unsigned gives 0 to 15. The unsigned
                // maximum is shifted as a long, so 31 bits still give 2147483647.
                upDown.Minimum = head.HasSignBit ? -(1 << (head.BitLength - 1)) : 0;
                upDown.Maximum = head.HasSignBit ? (1 << (head.BitLength - 1)) - 1 : (int)((1L << head.BitLength) - 1);
                upDown.ValueChanged += onEdited;
                ValueControl = upDown;
            }
        }

        /// <summary>
        /// Shows the buffer value: bold while it differs from the device.
        /// </summary>
        public void Update()
        {
            var head = BitTuple.Bits.First();
            var value = BitTuple.IntValue;

            m_Updating = true;
            try
            {
                switch (ValueControl)
                {
                    case System.Windows.Forms.CheckBox checkBox:
                        checkBox.Checked = value != 0;
                        break;
                    case System.Windows.Forms.ComboBox comboBox:
                        // If the buffer holds a value that has no description, a hex item for it
                        // is added and selected, so the list can show any value. The added item
                        // stays in the list.
                        var index = comboBox.Items.Cast<KeyValuePair<int, string>>().ToList().FindIndex(_pair => _pair.Key == value);
                        if (index < 0)
                        {
                            comboBox.Items.Add(new KeyValuePair<int, string>(value, IBitwiseOperableExtension.GetBitValueHexString(head, value)));
                            index = comboBox.Items.Count - 1;
                        }
                        comboBox.SelectedIndex = index;
                        break;
                    case IntegerUpDown upDown:
                        // The value is clamped to the box's range; for example, 12 in a signed
                        // 4-bit box shows as 7.
                        upDown.Value = Math.Max((int)upDown.Minimum, Math.Min((int)upDown.Maximum, value));
                        break;
                    default:
                        ValueControl.Text = IBitwiseOperableExtension.GetBitValueHexString(head, value);
                        break;
                }
            }
            finally
            {
                // Reset in finally so a failing setter cannot leave later edits ignored.
                m_Updating = false;
            }

            var meaning = head.DecodedBitValueToHumanValueString(true);
            // For example, value 3 with meaning "High" shows "3 = High"; with no meaning, only "3"
            // is shown.
            MeaningLabel.Text = meaning.IsNotMeaningful() ? value.ToString() : value + " = " + meaning;

            // The name is bold if any bit of the tuple is dirty, not only the head bit.
            var dirty = BitTuple.Bits.Any(_bit => _bit.IsValueDirty);
            NameLabel.Font = LookAndFeel.CommonFont.Context(9, dirty ? FontStyle.Bold : FontStyle.Regular);
        }

        private void onEdited(object sender, EventArgs e)
        {
            if (!m_Updating)
                ValueEdited?.Invoke(this, EventArgs.Empty);
        }

        private static string displayName(BitTuple bitTuple, Bit head)
        {
            // "$BITDESC" falls back to the bit name when there is no description; any other
            // display name falls back to the bit name when it is empty.
            if (bitTuple.DisplayName == "$BITDESC")
                return head.Description.IsMeaningful() ? head.Description : head.Name;
            return bitTuple.DisplayName.IsMeaningful() ? bitTuple.DisplayName : head.Name;
        }

        private static IEnumerable<KeyValuePair<int, string>> describedValues(Bit head)
        {
            // With no descriptor the list is empty, and the constructor uses a number box instead.
            if (head.ValueDescriptor == null)
                return Enumerable.Empty<KeyValuePair<int, string>>();

            return head.ValueDescriptor.Values.Select(_pair => new KeyValuePair<int, string>(_pair.Key, _pair.Key + " = " + _pair.Value));
        }
    }
}
