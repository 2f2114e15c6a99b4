/*
 * Base for boxes that show interrupt flags, where each row pairs an interrupt bit with optional
 * mask and clear bits. In Initialize, subclasses call the typed ConnectBits for each flag; it
 * stores an InterruptBitTuple and passes the bits that exist to the base box. InstallBitsPanel
 * then turns the stored tuples into InterruptBitControl rows, and UpdateBitsPanel refreshes those
 * rows from the bit values. Row and box buttons write the mask or clear bit through WriteIntBit
 * and show any error in a message box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;
using TelneVo.Library.GUI;
using ADIButton = global::LookAndFeel.ADIButton;

namespace TelneVo.Extensions
{
  public abstract class InterruptTypeBitBox : BitBox
  {
    //---------------

    private InterruptBitControl[] m_BitControls = new InterruptBitControl[0];
    private ADIButton m_ButtonMaskAll   = new ADIButton ();
    private ADIButton m_ButtonUnmaskAll = new ADIButton ();
    /// <summary>
    /// Kept in connect order, which becomes the row order of the panel.
    /// </summary>
    private List<InterruptBitTuple> m_IntBitTuples = new List<InterruptBitTuple>();

    //---------------

    protected InterruptTypeBitBox (UIBoxProperty property, IEnumerable<ExtUIDataItem> extUIDataItems)
      : base (default, false, false, property, extUIDataItems, false, false)
    {
      SuspendLayout ();

      ReadButtonText = "Refresh";
     
      if (m_BitControls.Count(_bitControl => _bitControl.Maskable) > 1)
      {
        m_ButtonMaskAll.Text = "Mask";
        m_ButtonMaskAll.Dock = DockStyle.Fill;
        m_ButtonMaskAll.Click += ButtonMaskAll_Click;
        ToolTip.SetToolTip (m_ButtonMaskAll, "Click to mask all " + Title.EncloseDoubleQutoes () + ".");
        AddUserButton (m_ButtonMaskAll);
  
        m_ButtonUnmaskAll.Text = "Unmask";
        m_ButtonUnmaskAll.Dock = DockStyle.Fill;
        m_ButtonUnmaskAll.Click += ButtonUnmaskAll_Click;
        ToolTip.SetToolTip (m_ButtonUnmaskAll, "Click to unmask all " + Title.EncloseDoubleQutoes () + ".");
        AddUserButton (m_ButtonUnmaskAll);
      }

      ResumeLayout (false);
      PerformLayout ();
    }

    //---------------

    protected override void HandleButtonLockChanged()
    {
      base.HandleButtonLockChanged ();
    }

    protected override void HandleBusyOrButtonLockChanged ()
    {
      base.HandleBusyOrButtonLockChanged ();
      // The busy state is also pushed to the row controls, so they follow the box while an
      // operation runs.
      BusyFlagContainerExtension.SetBusy (m_BitControls, Busy);
    }

    //---

    protected override void UpdateBitsPanel()
    {
      foreach (var bitControl in m_BitControls)
      {
        // The cast holds because InstallBitsPanel creates every control from an InterruptBitTuple.
        var intBitTuple = (InterruptBitTuple) bitControl.Bit;

        // A row shows override or dirty if either its interrupt bit or its mask bit does; the
        // clear bit is not consulted.
        var isOvr   = (intBitTuple.IntBit  != null && intBitTuple.IntBit .IsValueOvr)
                   || (intBitTuple.MaskBit != null && intBitTuple.MaskBit.IsValueOvr);

        var isDirty = (intBitTuple.IntBit  != null && intBitTuple.IntBit .IsValueDirty)
                   || (intBitTuple.MaskBit != null && intBitTuple.MaskBit.IsValueDirty);

        bitControl.Ovr   = isOvr;
        bitControl.Dirty = isDirty;

        if (intBitTuple.IntBit != null)
        {
          // Detected when the read value equals the configured interrupt value; with IntVal 1, a
          // read of 1 counts as detected, and with IntVal 0, a read of 0 does.
          bitControl.Detected = intBitTuple.IntBit.IntValue == intBitTuple.IntVal;

          var iOrMDesc = intBitTuple.IntBit.DecodedBitValueToHumanValueString(true);
          // With no meaningful decoded description only the number is shown, e.g. "1"; otherwise
          // the text is "1 = " followed by the description.
          if (iOrMDesc.IsNotMeaningful ())
            bitControl.ValueText = intBitTuple.IntBit.IntValue.ToString();
          else
            bitControl.ValueText = intBitTuple.IntBit.IntValue + " = " + iOrMDesc;
        }

        if (intBitTuple.MaskBit != null)
        {
          // Masked means the mask bit currently holds MaskVal, so a mask bit reading 0 with
          // MaskVal 1 shows as unmasked.
          bitControl.Masked = intBitTuple.MaskBit.IntValue == intBitTuple.MaskVal;
        }
      }
    }

    //---------------

    [Obsolete ("Don't use this", true)]
    protected new BitTuple ConnectBits (IEnumerable<Bit> bits, string displayName = null, IEnumerable<ValueDescriptor> valueDescriptors = null)
      { throw Exceptions.Unreachable; }

    /// <summary>
    /// These three overloads hide the base connect methods and are obsolete as errors, so a
    /// subclass call fails to compile and flags must go through the typed ConnectBits.
    /// </summary>
    [Obsolete ("Don't use this", true)]
    protected new BitTuple ConnectBit (Bit bit, string displayName = null, IEnumerable<ValueDescriptor> valueDescriptors = null)
      { throw Exceptions.Unreachable; }

    [Obsolete ("Don't use this", true)]
    protected new OrderedBitTuple ConnectOrderedBits (IEnumerable<Bit> bits, OrderedBitTuple.Order order, string displayName = null, IEnumerable<ValueDescriptor> valueDescriptors = null)
      { throw Exceptions.Unreachable; }

    //---

    protected BitTuple ConnectBits (string displayName, Bit intBit, Bit maskBit, Bit clrBit, int intVal = 1, int maskVal = 1, int clrVal = 1)
    {
      // TelneVo.Data's InterruptBitTuple keeps a missing bit as null in its position, so the clear
      // bit is never taken for the mask.
      var bitTuple = new InterruptBitTuple (displayName, intBit, maskBit, clrBit, intVal, maskVal, clrVal);

      // The tuple must be recorded here. InstallBitsPanel builds controls only from
      // m_IntBitTuples, and each control's Bit is later cast back to InterruptBitTuple.
      m_IntBitTuples.Add (bitTuple);

      // The box's own operations work on the bits that exist.
      return base.ConnectBits (bitTuple.Bits.Where (_bit => _bit != null));
    }

    //---

    protected void InstallBitsPanel ()
    {
      // With no flags, no panel is built and m_BitControls stays empty.
      if (m_IntBitTuples.NullOrEmpty())
        return;

      m_BitControls = m_IntBitTuples.Select (_bitTuple => createBitControl (_bitTuple))
                                    .ToArray ();

      //---------------

      var tablePanel = new TelneVo.Library.GUI.TableLayoutPanel ();

      tablePanel.SuspendLayout ();
      {
        tablePanel.ColumnCount = 1;
        tablePanel.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 100));

        foreach (var bitControl in m_BitControls)
        {
          bitControl.SuspendLayout ();
          {
            bitControl.Margin = new Padding (0);
            bitControl.AutoSize = true;
            bitControl.Dock = DockStyle.Fill;

            // Each control gets its own auto-sized row, and RowCount is increased after use, so
            // three flags land in rows 0, 1 and 2.
            tablePanel.RowStyles.Add (new RowStyle (SizeType.AutoSize));
            tablePanel.Controls.Add (bitControl, 0, tablePanel.RowCount ++);
          }
          bitControl.ResumeLayout (false);
          bitControl.PerformLayout ();
        }

        m_BitControls.DistributeNameColumns ();

        // A last 100 percent row takes the spare height, keeping the flag rows packed at the top.
        tablePanel.RowCount ++;
        tablePanel.RowStyles.Add (new RowStyle (SizeType.Percent, 100));

        InstallBitsPanel (tablePanel);
      }
      tablePanel.ResumeLayout (false);
      tablePanel.PerformLayout ();
    }

    //---------------

    protected void WriteIntBit (Bit bit, int value)
    {
      // A missing or read-only bit is skipped without error, but a writeable bit that is offline
      // throws, and the click handler reports it.
      if (bit == null || !bit.Writeable)
        return;

      if (!bit.Online)
        throw Exceptions.CMODNotConnException;

      bit.WriteDev (value);
    }

    //---------------

    private InterruptBitControl createBitControl (InterruptBitTuple intBitTuple)
    {
      var bitControl = new InterruptBitControl (intBitTuple);

      bitControl.IndexVisible = false;
      bitControl.NameVisible  = true;
      bitControl.Name = intBitTuple.DisplayName;

      // The clear action is offered only when a clear bit exists and is writeable; a row without a
      // mask bit is not maskable.
      bitControl.ClearOnWrite = intBitTuple.ClrBit  != null && intBitTuple.ClrBit.Writeable;
      bitControl.Maskable     = intBitTuple.MaskBit != null;

      // Both row events come back to this box, which finds the tuple again through the control's
      // Bit.
      bitControl.ClearButtonClick += onBitControlClearButtonClick;
      bitControl.MaskButtonClick  += onBitControlMaskButtonClick;

      return bitControl;
    }

    //---

    private void clearInt (InterruptBitControl bitControl)
    {
      var intBitTuple = (InterruptBitTuple) bitControl.Bit;

      if (intBitTuple.ClrBit == null)
        return;

      if (!intBitTuple.ClrBit.Writeable)
        return;

      if (!intBitTuple.ClrBit.Online)
        throw Exceptions.CMODNotConnException;

      WriteIntBit (intBitTuple.ClrBit, intBitTuple.ClrVal);
    }

    //---

    private void maskInt (InterruptBitControl bitControl, bool mask)
    {
      var intBitTuple = (InterruptBitTuple) bitControl.Bit;

      if (intBitTuple.MaskBit == null)
        return;

      if (!intBitTuple.MaskBit.Writeable)
        return;

      if (!intBitTuple.MaskBit.Online)
        throw Exceptions.CMODNotConnException;

      // Masking writes MaskVal and unmasking writes its bitwise complement; with MaskVal 1, that
      // is 1 to mask and ~1 = -2 to unmask.
      WriteIntBit (intBitTuple.MaskBit, mask ? intBitTuple.MaskVal : ~intBitTuple.MaskVal);
    }

    private void maskAllInt (bool mask)
    {
      // The connection is checked once, so mask all fails with a single error before any row is
      // written when the device is not connected.
      if (!IsCmodConnected)
        throw Exceptions.CMODNotConnException;

      m_BitControls.ForEach(_bitControl => maskInt (_bitControl, mask));
    }

    //---

    private void onBitControlClearButtonClick (object sender, EventArgs e)
    {
      var bitControl = (InterruptBitControl) sender;

      try
      {
        clearInt (bitControl);
      }
      catch (Exception ex)
      {
        // The error is shown in a message box titled with the row name, so a failed write does not
        // escape the click handler.
        ErrMsgBox.Show (FindForm(), ex, "Clear " + bitControl.Name, Resources.TelneVoFontType.RegularMonospace);
      }
    }

    private void onBitControlMaskButtonClick (object sender, EventArgs e)
    {
      var bitControl = (InterruptBitControl) sender;

      try
      {
        // The value of Masked.Toggle() decides whether MaskVal or its complement is written.
        maskInt (bitControl, bitControl.Masked.Toggle());
      }
      catch (Exception ex)
      {
        ErrMsgBox.Show (FindForm(), ex, "Mask/Unmask " + bitControl.Name, Resources.TelneVoFontType.RegularMonospace);
      }
    }

    //---

    private void ButtonMaskAll_Click (object sender, EventArgs e)
    {
      try
      {
        maskAllInt (true);
      }
      catch (Exception ex)
      {
        ErrMsgBox.Show (FindForm(), ex, "Mask All " + Title.EncloseDoubleQutoes (), Resources.TelneVoFontType.RegularMonospace);
      }
    }

    private void ButtonUnmaskAll_Click (object sender, EventArgs e)
    {
      try
      {
        maskAllInt (false);
      }
      catch (Exception ex)
      {
        ErrMsgBox.Show (FindForm(), ex, "Unmask All " + Title.EncloseDoubleQutoes (), Resources.TelneVoFontType.RegularMonospace);
      }
    }
  }
}
