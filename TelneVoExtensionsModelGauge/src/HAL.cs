/*
 * Keeps the model gauge extension's UI data and snapshots of the public registers and bits of its
 * default and NV slaves, captured by Initialize, which then raises Ready. Initialize must run
 * first, because every other member reads the stored UI data. Named bits are found under the
 * "DEVICE" item: the first child of a named entry refers to the bit and the second child holds its
 * assert value. The assert, deassert and test helpers all use that pair. Two helpers return
 * DisposableFlag objects that change write access or hibernation and restore the earlier setting
 * on dispose.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TelneVo.Data;
using TelneVo.Library;
using TelneVo.Setup;
using static TelneVo.Data.ProgramData;
using static TelneVo.Data.ExtUIDataExtension;
using static System.Linq.Enumerable;

namespace TelneVo.Extensions.ModelGauge
{
    static class HAL
    {
        public static event EventHandler Ready;
        public static ExtUIData ExtUIData => s_ExtUIData;
        public static Slave ModelGaugeSlave => s_ExtUIData.DefaultSlave;
        public static Slave ModelGaugeNVSlave => s_ExtUIData.DefaultNVSlave;
        public static Register[] ModelGaugeRegisters => s_ModelGaugeRegisters;
        public static Register[] ModelGaugeNVRegisters => s_ModelGaugeNVRegisters;
        public static Bit[] ModelGaugeBits => s_ModelGaugeBits;
        public static Bit[] LinkedExternalBits => s_LinkedExternalBits;

        public static event EventHandler DeviceReset;
        public static event EventHandler PORCleared;
        public static event EventHandler ModelDataLoaded;

        public const string TaskPeriodBitItemName = "TASKPERIOD_BIT";
        public const string PORBitItemName = "POR_BIT";
        public const string DNRBitItemName = "DNR_BIT";
        public const string LDMDLBitItemName = "LDMDL_BIT";
        public const string WrAccEnBitItemName = "WRACC_EN_BIT";
        public const string HibEnBitItemName = "HIB_EN_BIT";
        public const string HibStsBitItemName = "HIB_STS_BIT";
        public const string MDLRefreshBitItemName = "MDL_REFRESH_BIT";
        public const string DPAccBitItemName = "DPACC_BIT";
        public const string ChgInOKBitItemName = "CHGIN_OK_BIT";
        public const string BatdisOCBitItemName = "BAT_DIS_OC_BIT";
        public const string BatDTLSBitItemName = "BAT_DTLS_BIT";

        static ExtUIData s_ExtUIData;
        static Register[] s_ModelGaugeRegisters, s_ModelGaugeNVRegisters;
        static Bit[] s_ModelGaugeBits, s_LinkedExternalBits;

        public static void Initialize(ExtUIData extUIData)
        {
            s_ExtUIData = extUIData;

            // With smart charging disabled, registers whose second attribute value is "SMARTCHG"
            // are removed from the slave before the snapshot, so they never appear in
            // ModelGaugeRegisters or ModelGaugeBits.
            if (AppData.UserConfigs.ProgramConsts.DisableSmartCharging)
            {
                var smartChgRegisters = ModelGaugeSlave.Registers.Public().ToArray()
                   .Where(r => r.Attrs.Values.ToArray()[1].Equals("SMARTCHG"));

                foreach (var reg in smartChgRegisters.ToArray())
                    ModelGaugeSlave.RemoveRegister(new Register[] { reg });
            }

            s_ModelGaugeRegisters = ModelGaugeSlave.Registers.Public().ToArray();
            s_ModelGaugeBits = s_ModelGaugeRegisters.Bits().ToArray();

            // Collects bits on any slave of the device whose GROUP attribute starts with
            // "MODELGAUGE.", so GroupBits can merge them with this slave's own bits.
            s_LinkedExternalBits = AppData.ProgramData.Device
                .Slaves.Registers().Bits()
                .AttrPattern("GROUP", @"^MODELGAUGE\.").ToArray();

            s_ModelGaugeNVRegisters = ModelGaugeNVSlave.Registers.Public().ToArray();

            // Ready is raised only after all four arrays are filled, so handlers can read them.
            ThreadTool.SafeInvoke(Ready);
        }

        public static void ResetDevice()
        {
            ThreadTool.SafeInvoke(DeviceReset);
        }

        public static void ClearPORBit(bool readingDev = true)
        {
            // An unresolvable bit also reads as not asserted, so in that case nothing is written
            // and PORCleared is not raised.
            if (!IsBitAsserted(PORBitItemName, readingDev)) return;

            DeassertBit(PORBitItemName, true);

            ThreadTool.SafeInvoke(PORCleared);
        }

        public static Register ResolveRegister(string itemName)
        {
            // Converts the first child of the named DEVICE entry to a register. ElementAtOrDefault
            // gives null when the entry has no children.
            return DevInfos.NamedSingle(itemName).Children.ElementAtOrDefault(0).ValueToRegister();
        }

        public static Bit ResolveBit(string itemName)
        {
            return DevInfos.NamedSingle(itemName).Children.ElementAtOrDefault(0).ValueToBit();
        }

        public static Bit[] GroupBits(string group)
        {
            // For example, group "SOC" matches own bits with GROUP "SOC" and linked bits with
            // GROUP "MODELGAUGE.SOC". The linked bits come first in the result.
            var bits = s_ModelGaugeBits.AttrValue("GROUP", group);
            var linkedBits = s_LinkedExternalBits.AttrValue("GROUP", "MODELGAUGE" + "." + group);
            var groupBits = linkedBits.Concat(bits);

            return groupBits.ToArray();
        }

        public static bool IsBitAsserted(string bitName, bool readingDev = true)
        {
            tryParseDevInfo(bitName, out var bit, out var assertValInfo);

            // A bit that can't be found, or that has no assert value, is reported as not asserted.
            // IsBitDeasserted therefore reports it as deasserted.
            if (bit == null || !assertValInfo.HasValue) return false;
            if (readingDev) bit.ReadDev();

            return bit.IntValue == assertValInfo;
        }

        public static bool IsBitDeasserted(string bitName, bool readingDev = true)
        {
            return !IsBitAsserted(bitName, readingDev);
        }

        public static void AssertBit(string bitName, bool writingDev = true)
        {
            tryParseDevInfo(bitName, out var bit, out var assertValInfo);

            if (bit == null || !assertValInfo.HasValue) return;

            if (writingDev)
                bit.WriteDev(assertValInfo.Value);
            else
                bit.IntValue = assertValInfo.Value;
        }

        public static void DeassertBit(string bitName, bool writingDev = true)
        {
            tryParseDevInfo(bitName, out var bit, out var assertValInfo);

            if (bit == null || !assertValInfo.HasValue) return;

            // Deasserting writes the bitwise complement of the assert value. For example, an
            // assert value of 1 is written as ~1, which is -2 as an int.
            if (writingDev)
                bit.WriteDev(~assertValInfo.Value);
            else
                bit.IntValue = ~assertValInfo.Value;
        }

        public static void NotifyModelDataLoaded()
        {
            ThreadTool.SafeInvoke(ModelDataLoaded);
        }

        public static DisposableFlag GetWriteEnableOneTimeFlag()
        {
            // Records whether write access was already on. The dispose handler reads this back
            // from the flag's Tag.
            var initialState = IsBitAsserted(WrAccEnBitItemName);

            AssertBit(WrAccEnBitItemName);

            return new DisposableFlag(null, initialState, onWriteEnableOneTimeFlagDisposed);
        }

        public static DisposableFlag GetHibExitOneTimeFlag()
        {
            var initialState = IsBitAsserted(HibEnBitItemName);
            // Each loop test reads the status bit from the device. The loop throws once counter
            // passes 10, which is after 11 one-second delays.
            DeassertBit(HibEnBitItemName);

            var counter = 0;
            while (!IsBitDeasserted(HibStsBitItemName))
            {
                if (counter > 10)
                    throw Exceptions.New<System.Exception>("Time out to wait for hibernation exit.");

                Delay.Milliseconds(1000);
                counter++;
            }

            return new DisposableFlag(null, initialState, onHibExitOneTimeFlagDisposed);
        }


        #region Private
        /// <summary>
        /// Reads the first entry with this name. The bit comes from its children, and the assert
        /// value is the nullable int of its second child. Both outputs stay null when no entry
        /// exists.
        /// </summary>
        static bool tryParseDevInfo(string bitName, out Bit bit, out int? assertValInfo)
        {
            var devInfos = DevInfos.Named(bitName);

            bit = devInfos.ElementAtOrDefault(0).ChildrenOrEmpty().ValueToBit().SingleOrDefault();

            var info = devInfos.ElementAtOrDefault(0);
            int? parsedAssertValInfo;
            if (info != null)
                parsedAssertValInfo = info.Children.ElementAt(1).NullableInt32Value;
            else
                parsedAssertValInfo = default(int?);

            assertValInfo = parsedAssertValInfo;

            return bit != null;
        }

        static void onWriteEnableOneTimeFlagDisposed(object sender, EventArgs e)
        {
            var initialState = (bool)((DisposableFlag)sender).Tag;

            // Write access is switched off only if it was off before, so an outer holder keeps it
            // enabled.
            if (!initialState) DeassertBit(WrAccEnBitItemName);
        }

        static void onHibExitOneTimeFlagDisposed(object sender, EventArgs e)
        {
            var initialState = (bool)((DisposableFlag)sender).Tag;

            // Hibernation is re-enabled only if it was enabled before the flag was taken.
            if (initialState) AssertBit(HibEnBitItemName);
        }

        /// <summary>
        /// Evaluated on each access and yields an empty sequence when DEVICE has no children.
        /// </summary>
        static IEnumerable<ExtUIDataItem> DevInfos => s_ExtUIData["DEVICE"].ChildrenOrEmpty();

        #endregion
    }
}
