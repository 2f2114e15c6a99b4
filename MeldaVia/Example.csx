// Scan, connect, write and read back one register on the FTDI stand-in (see README).
var link = new MeldaVia.MeldaViaFT232HMPSSE();
string[] boards = null;
link.FTDIScan(ref boards);
Console.WriteLine(boards[0]);
link.FTDIConnect(0);
link.Init_MPSSE_I2C(400000);
link.write_byte(0x6C, 0x20, new byte[] { 0x5A });
var data = new byte[1];
link.read_byte(0x6C, 0x20, ref data);
Console.WriteLine("register 0x20 = 0x{0:X2}", data[0]);
link.FTDIDisconnect();
