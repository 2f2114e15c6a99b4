/*
 * Fills a combo box with the op codes from this client's ext-UI table. A Run click puts the chosen
 * SOP into the request arguments, then writes the op code and those arguments over I2C. It reads
 * the op code and response back and hands the response values to USBCPDParser, which calls
 * showParsedResp to fill the text box. Run is enabled only between the command-module connect and
 * disconnect handlers. Initialize must run first, because it loads m_ExtUIData, which runOpCode
 * reads the registers from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelneVo.Data;
using TelneVo.Extensions.MQ81_UIC;
using TelneVo.Library;

namespace TelneVo.Extensions.UIC_MICOM;

/// <summary>
/// Runs a UIC op code on the connected device and shows the response as USBCPDParser decodes
/// it. The op codes come from the client's ext-UI table (EXTUI@UICMICOM): one "OPCODE" item
/// each (see UICOpCode), and OPCODEWRITE and OPCODEREAD, the registers of the SLAVE where the
/// op code and its request arguments are written and where the op code and its response
/// arguments are read back.
/// </summary>
public class UICMICOM : ExtClient
{
    public const string OpCodeWriteKey = "OPCODEWRITE";
    public const string OpCodeReadKey = "OPCODEREAD";

    private ExtUIData m_ExtUIData;

    private ComboBox m_OpCodeComboBox;
    private ComboBox m_SOPComboBox;
    private ComboBox m_DataRoleComboBox;
    private Button m_RunButton;
    private TextBox m_RespTextBox;

    public override string ID => "UICMICOM";

    public override string ButtonName => "UIC MICOM";

    public UICMICOM()
    {
        InitializeComponent();
    }

    public override void Initialize()
    {
        base.Initialize();

        // Single throws when the search finds no table or more than one, so the client needs
        // exactly one match.
        m_ExtUIData = ProgramData.SearchExtUIData("@" + ID + "$").Single().Value;

        m_OpCodeComboBox.Items.AddRange(m_ExtUIData.Items
            .Where(_item => _item.Key.InsensitivelyEquals(UICOpCode.Key))
            .Select(_item => new UICOpCode(_item)).ToArray());
        // With no OPCODE items in the table, setting index 0 throws ArgumentOutOfRangeException.
        m_OpCodeComboBox.SelectedIndex = 0;
    }

    protected override void HandleCmodCommConnected()
    {
        m_RunButton.Enabled = true;
    }

    protected override void HandleCmodCommDisconnected()
    {
        m_RunButton.Enabled = false;
    }

    private void m_RunButton_Click(object sender, EventArgs e)
    {
        var uicOpCode = (UICOpCode)m_OpCodeComboBox.SelectedItem;
        var sop = (USBCPDParser.SOPs)m_SOPComboBox.SelectedItem;
        var dataRole = (USBCPDParser.DataRole)m_DataRoleComboBox.SelectedItem;

        try
        {
            // One int per request argument, all starting at zero; only the SOP field is filled in,
            // so every other request field is sent as zero.
            var reqArgVals = new int[uicOpCode.Reqs.Count()];
            // For REQ=[[SOP=1:0]] the field is bits 0-1 of argument 0, so SOP value 2 makes
            // reqArgVals[0] equal 2; without such a field nothing is set.
            var sopBitInfo = uicOpCode.Reqs.SelectMany(_arg => _arg.BitInfos).FirstOrDefault(_bitInfo => _bitInfo.Name.InsensitivelyEquals("SOP"));
            if (sopBitInfo != null)
                UICOpCode.InterpretBitValToArgVals(sopBitInfo, reqArgVals, (int)sop);

            var respArgVals = runOpCode(uicOpCode, reqArgVals);

            // The three swap op codes use the swap parser; every other op code is decoded as a VDM
            // Discover response, which also takes the chosen data role and SOP.
            switch (uicOpCode.OpCode)
            {
                case USBCPDParser.OpCodeDRSwap:
                case USBCPDParser.OpCodePRSwap:
                case USBCPDParser.OpCodeVCONNSwap:
                    USBCPDParser.ParseSwapResp(uicOpCode, respArgVals, showParsedResp);
                    break;

                default:
                    USBCPDParser.ParseVDMDiscoverResp(uicOpCode, respArgVals, dataRole, sop, showParsedResp);
                    break;
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a read-back op code that does not match, replaces the
            // response with the op code's name and the message.
            m_RespTextBox.Text = uicOpCode.Name + ": " + ex.Message;
        }
    }

    /// <summary>
    /// Writes the op code and its request arguments, then reads the op code and the response
    /// arguments back; the read op code tells that the response is the one asked for.
    /// </summary>
    private int[] runOpCode(UICOpCode uicOpCode, int[] reqArgVals)
    {
        var opCodeWrite = m_ExtUIData[OpCodeWriteKey].ValueToRegister();
        var opCodeRead = m_ExtUIData[OpCodeReadKey].ValueToRegister();
        var littleEndian = DeviceBitConverter.Create(true);

        // Each argument becomes ByteLength bytes, low byte first, in the order the arguments are
        // declared.
        var reqBytes = uicOpCode.Reqs.SelectMany(_arg => littleEndian.GetBytes(reqArgVals[_arg.Index], _arg.ByteLength));
        // The payload is the register address bytes, one op code byte (the cast keeps only the low
        // 8 bits), then the request bytes; for example, op code 0x41 with a 1-byte argument of 2
        // sends the address, then 0x41, then 0x02.
        CmodComm.I2CWriteBytes(opCodeWrite.Slave.Address, opCodeWrite.GetAddressBytes().Concat(new[] { (byte)uicOpCode.OpCode }).Concat(reqBytes).ToArray());

        // One byte for the echoed op code plus the summed lengths of all response arguments.
        var resp = CmodComm.I2CReadBytes(opCodeRead.Slave.Address, opCodeRead.GetAddressBytes(), 1 + uicOpCode.Resps.Sum(_arg => _arg.ByteLength));
        if (resp[0] != uicOpCode.OpCode)
            throw Exceptions.New<System.IO.IOException>("No response to op code {0} received.", uicOpCode.OpCode.HexStringPrefixed0x(8));

        var offset = 1;
        var respArgVals = new List<int>();
        foreach (var arg in uicOpCode.Resps)
        {
            // offset starts past the op code byte; response arguments of 1 and 4 bytes take byte
            // 1, then bytes 2 to 5.
            respArgVals.Add(littleEndian.ToInt32(resp.Skip(offset).Take(arg.ByteLength)));
            offset += arg.ByteLength;
        }
        return respArgVals.ToArray();
    }

    private void showParsedResp(UICOpCode uicOpCode, params object[] parsedObjs)
    {
        var lines = new List<string> { uicOpCode.Name + ":" };
        switch (uicOpCode.OpCode)
        {
            // This case reads three entries of parsedObjs, so the parser must pass at least three.
            case USBCPDParser.OpCodeVDMDiscoverID:
                lines.Add("Product type: " + parsedObjs[0]);
                lines.Add("Vendor ID: " + parsedObjs[1]);
                lines.Add("Product ID: " + parsedObjs[2]);
                break;

            case USBCPDParser.OpCodeVDMDiscoverSVIDs:
                lines.AddRange(parsedObjs.Select(_svid => "SVID: " + _svid));
                break;

            case USBCPDParser.OpCodeVDMDiscoverModes:
                lines.AddRange(parsedObjs.Select(_mode => "Mode: " + _mode));
                break;

            default:
                lines.Add("Done.");
                break;
        }
        m_RespTextBox.Text = string.Join(Environment.NewLine, lines);
    }

    private void InitializeComponent()
    {
        this.m_OpCodeComboBox = new ComboBox();
        this.m_SOPComboBox = new ComboBox();
        this.m_DataRoleComboBox = new ComboBox();
        this.m_RunButton = new Button();
        this.m_RespTextBox = new TextBox();
        var panel = new FlowLayoutPanel();
        this.SuspendLayout();
        panel.SuspendLayout();
        //
        // m_OpCodeComboBox
        //
        this.m_OpCodeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.m_OpCodeComboBox.DisplayMember = "Name";
        this.m_OpCodeComboBox.Name = "m_OpCodeComboBox";
        this.m_OpCodeComboBox.Width = 200;
        //
        // m_SOPComboBox
        //
        this.m_SOPComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.m_SOPComboBox.Name = "m_SOPComboBox";
        this.m_SOPComboBox.Width = 80;
        this.m_SOPComboBox.Items.AddRange(Enum.GetValues(typeof(USBCPDParser.SOPs)).Cast<object>().ToArray());
        this.m_SOPComboBox.SelectedIndex = 0;
        //
        // m_DataRoleComboBox
        //
        this.m_DataRoleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.m_DataRoleComboBox.Name = "m_DataRoleComboBox";
        this.m_DataRoleComboBox.Width = 80;
        this.m_DataRoleComboBox.Items.AddRange(Enum.GetValues(typeof(USBCPDParser.DataRole)).Cast<object>().ToArray());
        this.m_DataRoleComboBox.SelectedIndex = 0;
        //
        // m_RunButton
        //
        this.m_RunButton.Enabled = false;
        this.m_RunButton.Name = "m_RunButton";
        this.m_RunButton.Text = "Run";
        this.m_RunButton.Click += new EventHandler(this.m_RunButton_Click);
        //
        // panel
        //
        panel.AutoSize = true;
        panel.Dock = DockStyle.Top;
        panel.Controls.AddRange(new Control[] { this.m_OpCodeComboBox, this.m_SOPComboBox, this.m_DataRoleComboBox, this.m_RunButton });
        //
        // m_RespTextBox
        //
        this.m_RespTextBox.Dock = DockStyle.Fill;
        this.m_RespTextBox.Multiline = true;
        this.m_RespTextBox.Name = "m_RespTextBox";
        this.m_RespTextBox.ReadOnly = true;
        this.m_RespTextBox.ScrollBars = ScrollBars.Vertical;
        //
        // UICMICOM
        //
        this.Controls.Add(this.m_RespTextBox);
        this.Controls.Add(panel);
        this.DesignedMinSize = new Size(480, 240);
        this.Name = "UICMICOM";
        panel.ResumeLayout(false);
        panel.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
