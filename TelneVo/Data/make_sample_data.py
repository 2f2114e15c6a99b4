#!/usr/bin/env python3
"""Writes TelneVo.DAT, the sample device data file: a System.Data DataSet saved as XML with its
inline schema, as DataSet.WriteXml(path, XmlWriteMode.WriteSchema) writes it, which
TelneVo.Setup.DataLoad reads back with DataSet.ReadXml. Run it again after changing the tables."""
import os
from xml.sax.saxutils import escape, quoteattr

KV = ["KEY", "VALUE"]
REG = ["NAME", "ADDRESS", "ACCESSTYPE", "RESETVALUE", "RESETABLE", "INVISIBLE", "TYPE", "FUNCTION", "PAGING"]
BIT = ["REGISTER", "BIT", "NAME", "DESCRIPTION", "ACCESSTYPE", "RESETABLE", "SIGNBIT", "TIP", "TYPE", "VALUES",
       "GROUP", "GAUGE_BIND", "TIMETO_LABEL_BIND", "TEMP", "DOMAIN"]

# ModelGauge registers of the fuel gauge: (name, address, group, bit name, values formula, signed,
# GAUGE_BIND, TIMETO_LABEL_BIND). VALUES "=formula [unit]": X is the raw value, RSENSE and TASKPERIOD
# come from the slave's ENVVARS (GUI Settings changes them).
MG_REGS = [
    ("RepCap", 0x06, "STATUS", "REPCAP", "=X*5/(RSENSE*1000) [mAh]", "", "[CAP, RepCap]", ""),
    ("RepSOC", 0x07, "CHART", "REPSOC", "=X*0.5 [%]", "", "[SOC, RepSOC]", ""),
    ("VCell", 0x08, "CHART", "VCELL", "=X*20 [mV]", "", "[VOLT, VCell]", ""),
    ("Current", 0x09, "SYSCURRENT", "CURRENT", "=X*1.5625/(RSENSE*1000) [mA]", "TRUE", "[CURR, Current]", ""),
    ("Temp", 0x0A, "STATUS", "TEMP", "=X [degC]", "TRUE", "[TEMP, Temp]", ""),
    ("TTE", 0x0B, "TIMETO", "TTE", "=X*1024*TASKPERIOD/0.175 [s]", "", "", "[TTE]"),
    ("TTF", 0x0C, "TIMETO", "TTF", "=X*1024*TASKPERIOD/0.175 [s]", "", "", "[TTF]"),
    ("AtTTE", 0x0D, "TIMETO", "ATTTE", "=X*1024*TASKPERIOD/0.175 [s]", "", "", "[ATTTE]"),
    ("AtTTF", 0x0E, "TIMETO", "ATTTF", "=X*1024*TASKPERIOD/0.175 [s]", "", "", "[ATTTF]"),
    ("DesignCap", 0x0F, "CONFIG", "DESIGNCAP", "=X*5/(RSENSE*1000) [mAh]", "", "", ""),
    ("IChgTerm", 0x10, "CONFIG", "ICHGTERM", "=X*1.5625/(RSENSE*1000) [mA]", "", "", ""),
    ("VEmpty", 0x11, "CONFIG", "VEMPTY", "=X*20 [mV]", "", "", ""),
    ("FullCapRep", 0x12, "STATUS", "FULLCAPREP", "=X*5/(RSENSE*1000) [mAh]", "", "", ""),
    ("FullCapNom", 0x13, "STATUS", "FULLCAPNOM", "=X*5/(RSENSE*1000) [mAh]", "", "", ""),
    ("LearnCfg", 0x15, "CONFIG", "LEARNCFG", "", "", "", ""),
    ("FullSOCThr", 0x16, "CONFIG", "FULLSOCTHR", "=X*0.5 [%]", "", "", ""),
    ("MiscCfg", 0x17, "CONFIG", "MISCCFG", "", "", "", ""),
    ("QRTable00", 0x1A, "CONFIG", "QRTABLE00", "", "", "", ""),
    ("QRTable10", 0x1B, "CONFIG", "QRTABLE10", "", "", "", ""),
    ("QRTable20", 0x1C, "CONFIG", "QRTABLE20", "", "", "", ""),
    ("QRTable30", 0x1D, "CONFIG", "QRTABLE30", "", "", "", ""),
    ("TAlrtTh", 0x1F, "ALERT", "TALRT", "=X [degC]", "TRUE", "", ""),
    ("SmartChgCfg", 0x21, "SMARTCHG", "SMARTCHG", "", "", "", ""),
    ("JEITACfg", 0x22, "JEITA", "JEITA", "", "", "", ""),
    ("RComp0", 0x23, "CONFIG", "RCOMP0", "", "", "", ""),
    ("TempCo", 0x24, "CONFIG", "TEMPCO", "", "", "", ""),
    ("MdlLock1", 0x40, "", "MDLLOCK1", "", "", "", ""),
    ("MdlLock2", 0x41, "", "MDLLOCK2", "", "", "", ""),
] + [("MODEL%02X" % i, 0x30 + i, "", "MODEL%02X" % i, "", "", "", "") for i in range(16)]
# Registers with named flag bits: (name, address, group, [(bit, name)]).
MG_FLAG_REGS = [
    ("ModelCfg", 0x14, "CONFIG", [("7", "Refresh"), ("3:0", "ModelID")]),
    ("Config2", 0x18, "CONFIG", [("6", "dPAcc"), ("5", "LdMdl")]),
    ("HibCfg", 0x19, "CONFIG", [("7", "EnHib"), ("6:0", "HibTime")]),
    ("FStat", 0x1E, "STATUS", [("0", "DNR"), ("1", "HibStat"), ("2", "BatDisOC")]),
]
# Registers the JEITA and Smart Charging charts are drawn from: (name, address, group, values formula, signed,
# TEMP, DOMAIN). TEMP is a limit "T1".."T4" or a zone "T1~T2".."T3~T4" (JEITAPage); DOMAIN is "[n, SOC]" or
# "[n, CC]" (SmartChargingPage).
MG_CHART_REGS = [
    ("JEITAT1", 0x25, "JEITA", "=X [degC]", "TRUE", "T1", ""),
    ("JEITAT2", 0x26, "JEITA", "=X [degC]", "TRUE", "T2", ""),
    ("JEITAT3", 0x27, "JEITA", "=X [degC]", "TRUE", "T3", ""),
    ("JEITAT4", 0x28, "JEITA", "=X [degC]", "TRUE", "T4", ""),
    ("JEITACool", 0x29, "JEITA", "=X [%]", "", "T1~T2", ""),
    ("JEITARoom", 0x2A, "JEITA", "=X [%]", "", "T2~T3", ""),
    ("JEITAHot", 0x2B, "JEITA", "=X [%]", "", "T3~T4", ""),
    ("SmartChgSOC0", 0x2C, "SMARTCHG", "=X [%]", "", "", "[0, SOC]"),
    ("SmartChgCC0", 0x2D, "SMARTCHG", "=X*10 [mA]", "", "", "[0, CC]"),
    ("SmartChgSOC1", 0x2E, "SMARTCHG", "=X [%]", "", "", "[1, SOC]"),
    ("SmartChgCC1", 0x2F, "SMARTCHG", "=X*10 [mA]", "", "", "[1, CC]"),
]
MG_NV = ["NVCFG0", "NVCFG1", "nRComp0", "nTempCo", "nRelaxCFG", "nIAvgEmpty", "nVEmpty", "nDesignCap", "nFullSOCThr", "nNVCfg2"]

SLAVES = [
    ("FG", "NAME=FG; ADDR=6C; WORDBYTE=1; REGADDRBYTE=1; REGDATAWORD=1; ENDIAN=BIG",
     [("STATUS", "0x00", "RC", "0x02", "", "", "", "Status"),
      ("VALRTTH", "0x01", "RW", "0xFF", "TRUE", "", "", "Voltage alert threshold"),
      ("CONFIG", "0x02", "RW", "0x00", "FALSE", "FALSE", "", "Configuration"),
      ("DEVNAME", "0x03", "R", "0x41", "", "", "", "Device name"),
      ("TESTREG", "0x04", "RW", "0x00", "", "TRUE", "", "Factory test"),
      ("OLDREG", "0x05", "RW", "0x00", "", "", "DEPRECATED", "Replaced by CONFIG")] +
     [(n, "0x%02X" % a, "RW", "", "", "", "", n) for n, a, _, _, _, _, _, _ in MG_REGS] +
     [(n, "0x%02X" % a, "RW", "", "", "", "", n) for n, a, _, _ in MG_FLAG_REGS] +
     [(n, "0x%02X" % a, "RW", "", "", "", "", n) for n, a, _, _, _, _, _ in MG_CHART_REGS],
     [("STATUS", "1", "POR", "Power-on reset", "", "", "", "Set after a power-on reset", "", "0=No reset, 1=Reset"),
      ("STATUS", "3", "BST", "Battery status", "", "", "", "", "", "0=Present, 1=Absent"),
      ("VALRTTH", "7:4", "VMAX", "Maximum voltage alert", "", "TRUE", "", "", "", ""),
      ("VALRTTH", "3:0", "VMIN", "Minimum voltage alert", "", "TRUE", "", "", "", ""),
      ("CONFIG", "0", "TEN", "Temperature enable", "", "FALSE", "", "", "", ""),
      ("CONFIG", "2", "AEN", "Alert enable", "", "", "", "", "", ""),
      ("CONFIG", "7:6", "ETHRM", "Thermistor mode", "", "", "", "", "", ""),
      ("DEVNAME", "3:0", "REV", "Revision", "", "", "", "", "", ""),
      ("DEVNAME", "7:4", "ID", "Device ID", "", "", "", "", "", ""),
      ("TESTREG", "7:0", "TEST", "Test data", "", "", "", "", "", ""),
      ("OLDREG", "0", "OLD", "Old enable", "", "", "", "", "", "")] +
     [(n, "7:0", b, n, "", "", sign, "", "", values, group, gauge, timeto)
      for n, _, group, b, values, sign, gauge, timeto in MG_REGS] +
     [(n, pos, b, b, "", "", "", "", "", "", group, "", "") for n, _, group, bits in MG_FLAG_REGS for pos, b in bits] +
     [(n, "7:0", n.upper(), n, "", "", sign, "", "", values, group, "", "", temp, domain)
      for n, _, group, values, sign, temp, domain in MG_CHART_REGS]),
    ("FG-NV", "NAME=FG-NV; ADDR=16; BURSTWR=FALSE",
     [("NVCFG0", "0x00", "RW", "0x01", "TRUE", "", "", "NV configuration 0"),
      ("NVCFG1", "0x01", "RW", "0x00", "TRUE", "", "", "NV configuration 1")] +
     [(n, "0x%02X" % i, "RW", "", "", "", "", n) for i, n in enumerate(MG_NV) if i >= 2],
     [("NVCFG0", "0", "ENSBS", "Enable SBS", "", "TRUE", "", "", "", ""),
      ("NVCFG0", "7:4", "NVMODE", "NV mode", "", "TRUE", "", "", "", ""),
      ("NVCFG1", "7:0", "NVDATA", "NV data", "", "TRUE", "", "", "", "")] +
     [(n, "7:0", n.upper(), n, "", "", "", "", "", "") for n in MG_NV[2:]]),
    ("TOP", "NAME=TOP; ADDR=CC",
     [("TOP_CTRL", "0x00", "RW", "0x00", "TRUE", "", "", "Top control"),
      ("TOP_STAT", "0x01", "R", "0x00", "", "", "", "Top status")],
     [("TOP_CTRL", "0", "STBY", "Standby", "", "TRUE", "", "", "", ""),
      ("TOP_CTRL", "1", "SFTRST", "Soft reset", "", "TRUE", "", "", "", ""),
      ("TOP_STAT", "1:0", "STATE", "State", "", "", "", "", "", "0=Off, 1=Standby, 2=On")]),
    ("CHARGER", "NAME=CHARGER; ADDR=D2",
     [("CHG_CNFG_00", "0x00", "RW", "0x05", "TRUE", "", "", "Charger mode"),
      ("CHG_INT", "0x01", "RC", "0x00", "", "", "", "Charger interrupts"),
      ("CHG_INT_MASK", "0x02", "RW", "0x41", "TRUE", "", "", "Charger interrupt masks"),
      ("CHG_INT_CLR", "0x03", "RW", "0x00", "", "", "", "Charger interrupt clears"),
      ("CHG_CNFG_01", "0x04", "RWWB", "0x10", "TRUE", "", "", "Charge current"),
      ("CHG_CNFG_02", "0x05", "RWWB", "0x20", "TRUE", "", "", "Charge voltage"),
      ("CHG_STAT_00", "0x06", "RRB", "", "", "", "", "Charger status 0"),
      ("CHG_STAT_01", "0x07", "RRB", "", "", "", "", "Charger status 1")],
     [("CHG_CNFG_00", "3:0", "MODE", "Charger mode", "", "TRUE", "", "", "", "0=Off, 5=Charge"),
      ("CHG_INT", "0", "CHG_I", "Charger interrupt", "", "", "", "", "", ""),
      ("CHG_INT", "6", "TEMP_I", "Temperature interrupt", "", "", "", "", "", ""),
      ("CHG_INT_MASK", "0", "CHG_M", "Charger interrupt mask", "", "TRUE", "", "", "", "0=Enabled, 1=Masked"),
      ("CHG_INT_MASK", "6", "TEMP_M", "Temperature interrupt mask", "", "TRUE", "", "", "", "0=Enabled, 1=Masked"),
      ("CHG_INT_CLR", "0", "CHG_C", "Charger interrupt clear", "", "", "", "", "", ""),
      ("CHG_INT_CLR", "6", "TEMP_C", "Temperature interrupt clear", "", "", "", "", "", ""),
      ("CHG_CNFG_01", "7:0", "ICHG", "Charge current", "", "TRUE", "", "", "", ""),
      ("CHG_CNFG_02", "7:0", "VCHG", "Charge voltage", "", "TRUE", "", "", "", ""),
      ("CHG_STAT_00", "7:0", "STAT0", "Charger status 0", "", "", "", "", "", ""),
      ("CHG_STAT_01", "7:0", "STAT1", "Charger status 1", "", "", "", "", "", "")]),
    # PAGING "page register, page size": the 128 paged registers show page BVM_PAGE_CTRL of the
    # monitor's memory (Mapped Memory tool window).
    ("BATTVIMON", "NAME=BATTVIMON; ADDR=50",
     [("VBATT", "0x00", "R", "", "", "", "", "Battery voltage", "BVM_PAGE_CTRL, 0x80"),
      ("IBATT", "0x01", "R", "", "", "", "", "Battery current", "BVM_PAGE_CTRL, 0x80"),
      ("MON_CTRL", "0x02", "RW", "0x00", "TRUE", "", "", "Monitor control", "BVM_PAGE_CTRL, 0x80")] +
     [("BVM_%02X" % i, "0x%02X" % i, "R", "", "", "", "", "Monitor data 0x%02X" % i, "BVM_PAGE_CTRL, 0x80") for i in range(3, 0x80)] +
     [("BVM_PAGE_CTRL", "0xFF", "RW", "0x00", "TRUE", "", "", "Page select (0-3)")],
     [("VBATT", "7:0", "VBATT", "Battery voltage", "", "", "", "", "", ""),
      ("IBATT", "7:0", "IBATT", "Battery current", "", "", "TRUE", "", "", ""),
      ("MON_CTRL", "0", "CNT_RUN", "Continuous run", "", "TRUE", "", "", "", "0=Stop, 1=Run")] +
     [("BVM_%02X" % i, "7:0", "BVM_%02X" % i, "Monitor data 0x%02X" % i, "", "", "", "", "", "") for i in range(3, 0x80)]),
    ("SCRATCHPAD", "NAME=SCRATCHPAD; ADDR=A0",
     [("SCRATCH%d" % i, "0x%02X" % i, "RW", "0x00", "TRUE", "", "", "Scratch byte %d" % i, "SCRATCH_PAGE_CTRL, 0x80") for i in range(4)] +
     [("SCRATCH_PAGE_CTRL", "0xFF", "RW", "0x00", "TRUE", "", "", "Page select (0-3)")],
     [("SCRATCH%d" % i, "7:0", "DATA%d" % i, "Scratch data %d" % i, "", "TRUE", "", "", "", "") for i in range(4)]),
    ("UIC", "NAME=UIC; ADDR=4A",
     [("OPCODE_W", "0x21", "W", "", "", "", "", "Op code and request arguments"),
      ("OPCODE_R", "0x51", "R", "", "", "", "", "Op code and response arguments")],
     [("OPCODE_W", "7:0", "OPCODE_W", "Op code to run", "", "", "", "", "", ""),
      ("OPCODE_R", "7:0", "OPCODE_R", "Op code answered", "", "", "", "", "", "")]),
    # The load-current DAC of the MD03 channel (Tools > Load Control): the code is a word at 0x0000.
    ("MD03", "NAME=MD03; ADDR=20; WORDBYTE=2; REGADDRBYTE=2",
     [("DAC_CODE", "0x0000", "RW", "0x0000", "", "", "", "Load current DAC code")],
     [("DAC_CODE", "15:0", "CODE", "DAC code", "", "", "", "", "", "")]),
    # The SPMI slave that Device > Connect via SPMI registers (CMod Advanced UI, SPMI page).
    ("PMIC", "NAME=PMIC; BUS=SPMI; SPMIADDR=4",
     [("PMIC_ID", "0x00", "R", "0x5A", "", "", "", "Device ID"),
      ("PMIC_CTRL", "0x10", "RW", "0x00", "TRUE", "", "", "Control")],
     [("PMIC_ID", "7:0", "ID", "Device ID", "", "", "", "", "", ""),
      ("PMIC_CTRL", "7:0", "CTRL", "Control", "", "TRUE", "", "", "", "")]),
]

TABLES = [("HEADER", KV, [
    ("PRODUCT", "TVX1000"),
    ("DESCRIPTION", "Fuel Gauge and Charger"),
    ("DATAVERSION", "1.0"),
    ("CHIPID", "DEVNAME.ID@FG"),
    ("CHIPREV", "DEVNAME.REV@FG"),
    ("USRCFGOVR", "BURST READ BUFFER SIZE=16"),
    ("USRCFGOVR", "SHOW SPMI INTERFACE=TRUE"),
    ("USRCFGOVR", "MAIN CLIENTS=REGPAGES,MODELGAUGE"),
    ("USRCFGOVR", "TOOL CLIENTS=UICMICOM,LDCTL,MAPPEDMEMORY"),
] + [("SLAVE", desc) for _, desc, _, _ in SLAVES])]
for name, _, regs, bits in SLAVES:
    TABLES.append(("REG@" + name, REG, regs))
    TABLES.append(("BIT@" + name, BIT, bits))
TABLES += [
    ("ANNEXE@FG", KV, [("RSENSE", "0.010")]),
    ("ENVVARS@FG", KV, [("RSENSE", "0.010"), ("VLSB", "0.078125"), ("TASKPERIOD", "0.175")]),
    ("BATCH@INIT", ["COMMAND"], [("WRITE CONFIG@FG 0x04",), ("READ STATUS@FG",)]),
    ("UI@MAIN", KV, [("TITLE", "TVX1000 Evaluation"), ("SLAVES", "FG, CHARGER")]),
    ("EXTUI@CMODADVUI", KV, [("ID", "CMODADVUI"), ("NAME", "CMod Tool"), ("VERSION", "1.0"), ("SLAVE", "FG")]),
    ("EXTUI@FGSTATUS", KV, [("ID", "FGSTATUS"), ("NAME", "Gauge Status"), ("VERSION", "1.0"), ("SLAVE", "FG"),
                            ("NVSLAVE", "FG-NV"), ("ALERTS", "VALRTTH.VMAX | VALRTTH.VMIN"),
                            ("STATUSBOX", "[STATUS.POR, NAME=Status, TAB=Main]")]),
    # Register pages (BitBoxPagesClient): one row per box section, KEY the section kind with an
    # optional _n suffix, VALUE the section's items; PROP gives the box's NAME, TAB and CELL (row:column).
    ("EXTUI@REGPAGES", KV, [("ID", "REGPAGES"), ("NAME", "Registers"), ("VERSION", "1.0"), ("SLAVE", "FG"),
        ("VERSION_BIT", "[PROP=[NAME=Version, TAB=Main, CELL=0:0], TITLE='TVX1000 ', "
                        "FORMAT='ID ' + DEVID + ' Rev ' + DEVREV, DEVID=[DEVNAME.ID@FG], DEVREV=[DEVNAME.REV@FG]]"),
        ("STATUS_BIT", "[PROP=[NAME=Gauge Status, TAB=Main, CELL=0:1], [STATUS.POR], [STATUS.BST]]"),
        ("STATUS_REG", "[PROP=[NAME=Top Status, TAB=Main, CELL=0:2], [TOP_STAT@TOP]]"),
        ("CONTROL_BIT", "[PROP=[NAME=Configuration, TAB=Main, CELL=1:0], [CONFIG.TEN], [CONFIG.AEN, NAME=Alert Enable], [CONFIG.ETHRM]]"),
        ("CONTROL_REG", "[PROP=[NAME=Alert Threshold, TAB=Main, CELL=1:1], [VALRTTH, LSBFIRST=FALSE]]"),
        ("EMPTY_BIT", "[PROP=[NAME=Reserved, TAB=Main, CELL=1:2]]"),
        ("STATUS_REGS", "[PROP=[NAME=Charger Status, TAB=Charger, CELL=0:0], [CHG_STAT_00@CHARGER], [CHG_STAT_01@CHARGER]]"),
        ("CONTROL_REGS", "[PROP=[NAME=Charger Settings, TAB=Charger, CELL=0:1], [CHG_CNFG_01@CHARGER], [CHG_CNFG_02@CHARGER]]"),
        ("INTERRUPT_BIT", "[PROP=[NAME=Charger Interrupt Flags, TAB=Interrupts, CELL=0], "
                          "[CHG_INT.CHG_I@CHARGER|CHG_INT_MASK.CHG_M@CHARGER|CHG_INT_CLR.CHG_C@CHARGER, 1, 1, 1, Charge], "
                          "[CHG_INT.TEMP_I@CHARGER|CHG_INT_MASK.TEMP_M@CHARGER|CHG_INT_CLR.TEMP_C@CHARGER, 1, 1, 1, Temperature]]"),
        ("INTERRUPT_REG", "[PROP=[NAME=Charger Interrupts, TAB=Interrupts, CELL=1], INTREG=[CHG_INT@CHARGER, 1], "
                          "CLRREG=[CHG_INT_CLR@CHARGER, 1]]")]),
    # ModelGauge: DEVICE names its flag bits as [bit, asserted value]. LDMDL_BIT and WRACC_EN_BIT
    # are left out: the emulated device is a plain register memory with no firmware to clear LdMdl.
    # LDMDL_CONFIG: ALIAS maps .ini names to registers, UNLOCK/LOCK the model-access commands,
    # REWRITE the registers rewritten after a load, DATA_ROW the model table rows.
    ("EXTUI@MODELGAUGE", KV, [("ID", "MODELGAUGE"), ("NAME", "ModelGauge"), ("VERSION", "m5"), ("SLAVE", "FG"),
        ("NVSLAVE", "FG-NV"),
        ("DEVICE", "[POR_BIT=[STATUS.POR, 1], DNR_BIT=[FStat.DNR, 1], HIB_EN_BIT=[HibCfg.EnHib, 1], "
                   "HIB_STS_BIT=[FStat.HibStat, 1], MDL_REFRESH_BIT=[ModelCfg.Refresh, 1], "
                   "DPACC_BIT=[Config2.dPAcc, 1], BAT_DIS_OC_BIT=[FStat.BatDisOC, 1]]"),
        ("LDMDL_CONFIG", "[ALIAS=[RCOMP0=RComp0, TEMPCO=TempCo], UNLOCK=[MdlLock1=0x59, MdlLock2=0xC4], "
                         "LOCK=[MdlLock1=0x00, MdlLock2=0x00], REWRITE=[RepCap], "
                         "DATA_ROW=[MODEL00--MODEL07, MODEL08--MODEL0F]]")]),
    ("EXTUI@UICMICOM", KV, [("ID", "UICMICOM"), ("NAME", "UIC MICOM"), ("VERSION", "1.0"), ("SLAVE", "UIC"),
                            ("OPCODEWRITE", "OPCODE_W"), ("OPCODEREAD", "OPCODE_R")] + [
        ("OPCODE", "[OPCODE=0x%02X, NAME=%s, RESP=[[Result=2:0]]]" % (code, name))
        for code, name in [(0x35, "DR Swap"), (0x36, "PR Swap"), (0x37, "VCONN Swap")]] + [
        ("OPCODE", "[OPCODE=0x%02X, NAME=%s, REQ=[[SOP=1:0]], RESP=[[Result=2:0, CMDType=4:3, NoDataObj=7:5], %s]]"
         % (code, name, ", ".join("[%s=31:0]" % obj for obj in objs)))
        for code, name, objs in [
            (0x41, "VDM Discover Identity", ["VDMHeader", "IDHeader", "CertStatVDO", "ProductVDO", "ProductTypeVDO"]),
            (0x43, "VDM Discover SVIDs", ["VDMHeader"] + ["SVID"] * 6),
            (0x45, "VDM Discover Modes", ["VDMHeader"] + ["MODE"] * 6)]]),
    ("EXTUI@LDCTL", KV, [("ID", "LDCTL"), ("NAME", "Load Control"), ("VERSION", "1.0"), ("EEPROM", "0xAE"),
                         ("LOAD_CONTROL_GPIO", "K1"),
                         ("CHANNEL", "[NAME=MD03, TYPE=MD03_ChannelTab, OFSTERR_ADDR=0x0700, GAINERR_ADDR=0x0704, "
                                     "OFSTERR_ADDR_800MA=0x0708, GAINERR_ADDR_800MA=0x070C, "
                                     "I_MAX=0.01, I_MIN=0, I_COEFF=1000, I_DEFAULT=0.005, I_FLOATING=F3, "
                                     "I_MAX_800MA=2.56, I_MIN_800MA=0, I_COEFF_800MA=1, I_DEFAULT_800MA=1, I_FLOATING_800MA=F2]")]),
]


def encode(name):
    # XmlConvert.EncodeLocalName: characters not allowed in an XML name become _xHHHH_.
    return "".join(c if c.isalnum() or c in "_-." else "_x%04X_" % ord(c) for c in name)


def main():
    out = ['<?xml version="1.0" standalone="yes"?>', "<TelneVoData>",
           '  <xs:schema id="TelneVoData" xmlns="" xmlns:xs="http://www.w3.org/2001/XMLSchema" '
           'xmlns:msdata="urn:schemas-microsoft-com:xml-msdata">',
           '    <xs:element name="TelneVoData" msdata:IsDataSet="true" msdata:UseCurrentLocale="true">',
           "      <xs:complexType>", '        <xs:choice minOccurs="0" maxOccurs="unbounded">']
    for name, columns, _ in TABLES:
        out.append('          <xs:element name=%s>' % quoteattr(encode(name)))
        out.append("            <xs:complexType>")
        out.append("              <xs:sequence>")
        for column in columns:
            out.append('                <xs:element name="%s" type="xs:string" minOccurs="0" />' % column)
        out += ["              </xs:sequence>", "            </xs:complexType>", "          </xs:element>"]
    out += ["        </xs:choice>", "      </xs:complexType>", "    </xs:element>", "  </xs:schema>"]
    for name, columns, rows in TABLES:
        for row in rows:
            out.append("  <%s>" % encode(name))
            for column, value in zip(columns, row):
                if value:
                    out.append("    <%s>%s</%s>" % (column, escape(value), column))
            out.append("  </%s>" % encode(name))
    out.append("</TelneVoData>")
    path = os.path.join(os.path.dirname(os.path.abspath(__file__)), "TelneVo.DAT")
    with open(path, "w", newline="\r\n") as f:
        f.write("\n".join(out) + "\n")


if __name__ == "__main__":
    main()
