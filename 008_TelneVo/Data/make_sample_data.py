#!/usr/bin/env python3
"""Writes TelneVo.DAT, the sample device data file: a System.Data DataSet saved as XML with its
inline schema, as DataSet.WriteXml(path, XmlWriteMode.WriteSchema) writes it, which
TelneVo.Setup.DataLoad reads back with DataSet.ReadXml. Run it again after changing the tables."""
import os
from xml.sax.saxutils import escape, quoteattr

KV = ["KEY", "VALUE"]
REG = ["NAME", "ADDRESS", "ACCESSTYPE", "RESETVALUE", "RESETABLE", "INVISIBLE", "TYPE", "FUNCTION"]
BIT = ["REGISTER", "BIT", "NAME", "DESCRIPTION", "ACCESSTYPE", "RESETABLE", "SIGNBIT", "TIP", "TYPE", "VALUES"]

SLAVES = [
    ("FG", "NAME=FG; ADDR=6C; WORDBYTE=1; REGADDRBYTE=1; REGDATAWORD=1; ENDIAN=BIG",
     [("STATUS", "0x00", "RC", "0x02", "", "", "", "Status"),
      ("VALRTTH", "0x01", "RW", "0xFF", "TRUE", "", "", "Voltage alert threshold"),
      ("CONFIG", "0x02", "RW", "0x00", "FALSE", "FALSE", "", "Configuration"),
      ("DEVNAME", "0x03", "R", "0x41", "", "", "", "Device name"),
      ("TESTREG", "0x04", "RW", "0x00", "", "TRUE", "", "Factory test"),
      ("OLDREG", "0x05", "RW", "0x00", "", "", "DEPRECATED", "Replaced by CONFIG")],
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
      ("OLDREG", "0", "OLD", "Old enable", "", "", "", "", "", "")]),
    ("FG-NV", "NAME=FG-NV; ADDR=16; BURSTWR=FALSE",
     [("NVCFG0", "0x00", "RW", "0x01", "TRUE", "", "", "NV configuration 0"),
      ("NVCFG1", "0x01", "RW", "0x00", "TRUE", "", "", "NV configuration 1")],
     [("NVCFG0", "0", "ENSBS", "Enable SBS", "", "TRUE", "", "", "", ""),
      ("NVCFG0", "7:4", "NVMODE", "NV mode", "", "TRUE", "", "", "", ""),
      ("NVCFG1", "7:0", "NVDATA", "NV data", "", "TRUE", "", "", "", "")]),
    ("TOP", "NAME=TOP; ADDR=CC",
     [("TOP_CTRL", "0x00", "RW", "0x00", "TRUE", "", "", "Top control"),
      ("TOP_STAT", "0x01", "R", "0x00", "", "", "", "Top status")],
     [("TOP_CTRL", "0", "STBY", "Standby", "", "TRUE", "", "", "", ""),
      ("TOP_CTRL", "1", "SFTRST", "Soft reset", "", "TRUE", "", "", "", ""),
      ("TOP_STAT", "1:0", "STATE", "State", "", "", "", "", "", "0=Off, 1=Standby, 2=On")]),
    ("CHARGER", "NAME=CHARGER; ADDR=D2",
     [("CHG_CNFG_00", "0x00", "RW", "0x05", "TRUE", "", "", "Charger mode"),
      ("CHG_INT", "0x01", "RC", "0x00", "", "", "", "Charger interrupts")],
     [("CHG_CNFG_00", "3:0", "MODE", "Charger mode", "", "TRUE", "", "", "", "0=Off, 5=Charge"),
      ("CHG_INT", "0", "CHG_I", "Charger interrupt", "", "", "", "", "", ""),
      ("CHG_INT", "6", "TEMP_I", "Temperature interrupt", "", "", "", "", "", "")]),
    ("BATTVIMON", "NAME=BATTVIMON; ADDR=50",
     [("VBATT", "0x00", "R", "", "", "", "", "Battery voltage"),
      ("IBATT", "0x01", "R", "", "", "", "", "Battery current"),
      ("MON_CTRL", "0x02", "RW", "0x00", "TRUE", "", "", "Monitor control")],
     [("VBATT", "7:0", "VBATT", "Battery voltage", "", "", "", "", "", ""),
      ("IBATT", "7:0", "IBATT", "Battery current", "", "", "TRUE", "", "", ""),
      ("MON_CTRL", "0", "MON_EN", "Monitor enable", "", "TRUE", "", "", "", "")]),
    ("SCRATCHPAD", "NAME=SCRATCHPAD; ADDR=A0",
     [("SCRATCH%d" % i, "0x%02X" % i, "RW", "0x00", "TRUE", "", "", "Scratch byte %d" % i) for i in range(4)],
     [("SCRATCH%d" % i, "7:0", "DATA%d" % i, "Scratch data %d" % i, "", "TRUE", "", "", "", "") for i in range(4)]),
]

TABLES = [("HEADER", KV, [
    ("PRODUCT", "TVX1000"),
    ("DESCRIPTION", "Fuel Gauge and Charger"),
    ("DATAVERSION", "1.0"),
    ("CHIPID", "DEVNAME.ID@FG"),
    ("CHIPREV", "DEVNAME.REV@FG"),
    ("USRCFGOVR", "BURST READ BUFFER SIZE=16"),
] + [("SLAVE", desc) for _, desc, _, _ in SLAVES])]
for name, _, regs, bits in SLAVES:
    TABLES.append(("REG@" + name, REG, regs))
    TABLES.append(("BIT@" + name, BIT, bits))
TABLES += [
    ("ANNEXE@FG", KV, [("RSENSE", "0.010")]),
    ("ENVVARS@FG", KV, [("RSENSE", "0.010"), ("VLSB", "0.078125")]),
    ("BATCH@INIT", ["COMMAND"], [("WRITE CONFIG@FG 0x04",), ("READ STATUS@FG",)]),
    ("UI@MAIN", KV, [("TITLE", "TVX1000 Evaluation"), ("SLAVES", "FG, CHARGER")]),
    ("EXTUI@CMODADVUI", KV, [("ID", "CMODADVUI"), ("NAME", "CMod Tool"), ("VERSION", "1.0"), ("SLAVE", "FG")]),
    ("EXTUI@FGSTATUS", KV, [("ID", "FGSTATUS"), ("NAME", "Gauge Status"), ("VERSION", "1.0"), ("SLAVE", "FG"),
                            ("NVSLAVE", "FG-NV"), ("ALERTS", "VALRTTH.VMAX | VALRTTH.VMIN"),
                            ("STATUSBOX", "[STATUS.POR, NAME=Status, TAB=Main]")]),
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
