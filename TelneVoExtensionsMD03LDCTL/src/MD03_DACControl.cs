/*
 * Drives the load-current DAC panel for one channel with two current ranges, 10 mA and 2560 mA,
 * switched by a toggle button that every load-control algorithm shares. A toggle writes the
 * load-control GPIO pin and changes the Ciout constant. It then clamps the algorithm's current
 * limits into the new range and reloads that range's gain and offset error codes from EEPROM. The
 * high_checked flag remembers the active range, so connect, load and save all use the matching
 * pair of EEPROM addresses. Gain and offset values pass to and from the base class scaled by 256,
 * and error codes are stored as 16-bit words.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using TelneVo.Cmod;
using TelneVo.Library;
using TelneVo.Library.GUI;
using TelneVo.Devices;
using TelneVo.Resources;
using TelneVo.Extensions.LDCTL;

namespace TelneVo.Extensions.MD03_LDCTL
{
    internal class MD03_DACControl : DACControl
    {
        private Driver m_EEPROMDevDriver;
        /// <summary>
        /// Selects which EEPROM address pair is used: false for the 10 mA pair, true for the
        /// 800MA-keyed pair. Only the constructor and NotifyEnableChecked assign it.
        /// </summary>
        public bool high_checked = false;

        #region Browsables
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public string EEPROMDevName
        {
            get { return m_EEPROMDevDriver == null ? null : m_EEPROMDevDriver.Name; }
            // Closes any driver already open before opening the new one, so at most one EEPROM
            // driver is held. A value that is not meaningful leaves no driver open.
            private set
            {
                if (m_EEPROMDevDriver != null)
                {
                    Device.Close(m_EEPROMDevDriver);
                    m_EEPROMDevDriver = null;
                }

                if (value.IsNotMeaningful()) return;

                m_EEPROMDevDriver = Device.Open(CmodComm, value);
            }
        }

        [Browsable(false)]
        public int OfstErrAddr { get { return TranslateConfig("OFSTERR_ADDR").ConvertSigned(); } }
        [Browsable(false)]
        public int GainErrAddr { get { return TranslateConfig("GAINERR_ADDR").ConvertSigned(); } }

        [Browsable(false)]
        public int OfstErrAddr_800mA { get { return TranslateConfig("OFSTERR_ADDR_800MA").ConvertSigned(); } }
        [Browsable(false)]
        public int GainErrAddr_800mA { get { return TranslateConfig("GAINERR_ADDR_800MA").ConvertSigned(); } }

        private string LoadControlGPIO { get { return TranslateConfig("LOAD_CONTROL_GPIO").ToString(); } }
        #endregion

        //   10mA     2560mA
        private MD05_RangeInformation m_10mA = new MD05_RangeInformation(0x0700, 0x0704, 0.01, 0, 0.01, 1000, "F3");
        private MD05_RangeInformation m_2560mA = new MD05_RangeInformation(0x0708, 0x070C, 2.56, 0, 2.56, 1, "F2");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Device Name of the MAX77703</param>
        /// <param name="configs">DAC_CONTROL Configurations from MeasurementConfig</param>
        public MD03_DACControl(string name, IEnumerable<KeyValuePair<string, object>> configs) : base(name, configs)
        {
            GainOffsetUIVisible = true;
            ButtonsVisible = true;

            ToolTipOnLoadButton = "Load gain/offset errors from NVMEM";
            ToolTipOnSaveButton = "Save gain/offset errors to NVMEM";

            CioutVisible = true;
            CioutReadOnly = true;
            CioutHexVisible = false;

            GainVisible = true;
            GainReadOnly = false;
            GainHexBits = 16;

            OfstVisible = true;
            OfstReadOnly = false;
            OfstHexBits = 16;

            ToolTipOnCioutLabel = "Ciout = Rsns * (Rf / Ri) / LSB";
            ToolTipOnGainLabel = "Code = Ciout * I[A] / Gain - Offset";
            ToolTipOnOffsetLabel = "Code = Ciout * I[A] / Gain - Offset";

            ToggleButton toggleButton = new ToggleButton();
            toggleButton.Visible = true;
            toggleButton.Checked = false;
            // Starts at the 10 mA constant, matching the unchecked toggle, the same value that
            // ToggleButtonChanged sets for the unchecked state.
            CioutDec = 498002;
            toggleButton.TextOnChecked = "2560mA Range";
            toggleButton.TextOnUnchecked = "10mA Range";

            high_checked = false;

            // To every Control algorithm appending assigned Toggle Button.
            // AND Subscribing on Toggle Clicked to Change Current Range.
            foreach (LoadControlAlgo algo in LoadControlAlgos)
            {
                algo.SetToggleButton = toggleButton;
                algo.ToggleButtonChanged += ToggleButtonChanged;
                algo.Update();
            }

            // The EEPROM driver must be open before any error code is loaded or saved.
            EEPROMDevName = Configs["EEPROM"].ToString();
            InitializeOfsetGain();
        }

        protected override void HandleCmodCommConnected()
        {
            try
            {
                // Loads the codes for whichever range was last selected. Any failure sets both
                // codes to zero.
                if (high_checked)
                {
                    OfstHex = LoadErrorCode(OfstErrAddr_800mA);
                    GainHex = LoadErrorCode(GainErrAddr_800mA);
                }
                else
                {
                    OfstHex = LoadErrorCode(OfstErrAddr);
                    GainHex = LoadErrorCode(GainErrAddr);
                }

            }
            catch { OfstHex = 0; GainHex = 0; }
        }

        protected override double GainCodeToValue(int code)
        {
            // The base value is divided by 256, so a code whose base value is 512 shows as 2.0.
            return base.GainCodeToValue(code) / 256;
        }

        protected override int GainValueToCode(double value)
        {
            // The inverse of GainCodeToValue: 2.0 is passed to the base class as 512 before it is
            // turned into a code.
            return base.GainValueToCode(value * 256);
        }

        protected override double OfstCodeToValue(int code)
        {
            return base.OfstCodeToValue(code) / 256;
        }

        protected override int OfstValueToCode(double value)
        {
            return base.OfstValueToCode(value * 256);
        }


        #region Implementation
        protected override void LoadErrorGainOffset()
        {

            if (high_checked)
            {
                OfstHex = LoadErrorCode(OfstErrAddr_800mA);
                GainHex = LoadErrorCode(GainErrAddr_800mA);
            }
            else
            {
                OfstHex = LoadErrorCode(OfstErrAddr);
                GainHex = LoadErrorCode(GainErrAddr);
            }
        }

        protected override void SaveErrorGainOffset()
        {
            if (high_checked)
            {
                SaveErrorCode(OfstErrAddr_800mA, OfstHex);
                SaveErrorCode(GainErrAddr_800mA, GainHex);
            }
            else
            {
                SaveErrorCode(OfstErrAddr, OfstHex);
                SaveErrorCode(GainErrAddr, GainHex);

            }


        }

        /// <summary>
        /// Reads both codes before changing high_checked. If a read throws, the flag keeps its
        /// previous range.
        /// </summary>
        protected override void NotifyEnableChecked(LoadControlAlgo algo)
        {
            if (algo.ToggleButtonChecked) // 2560mA
            {
                OfstHex = LoadErrorCode(OfstErrAddr_800mA);
                GainHex = LoadErrorCode(GainErrAddr_800mA);
                high_checked = true;

            }
            else // 10mA
            {
                OfstHex = LoadErrorCode(OfstErrAddr);
                GainHex = LoadErrorCode(GainErrAddr);
                high_checked = false;
            }
        }
        #endregion


        private int LoadErrorCode(int addr)
        {
            Driver.AssertConnected(m_EEPROMDevDriver, "EEPROM", null);
            // The address must be set before ReadWord, because the read uses the driver's current
            // command address.
            m_EEPROMDevDriver.CommandAddress = addr;
            return m_EEPROMDevDriver.ReadWord();
        }

        private void SaveErrorCode(int addr, int code)
        {
            Driver.AssertConnected(m_EEPROMDevDriver, "EEPROM", null);
            m_EEPROMDevDriver.CommandAddress = addr;
            // The cast keeps the low 16 bits, so a code of -1 is written as 0xFFFF.
            m_EEPROMDevDriver.WriteWord((ushort)code);
        }

        private void InitializeOfsetGain()
        {
            // The address keys are read without a ContainsKey check. The limit keys below override
            // the defaults only when present.
            m_10mA.OfstErrAddr = TranslateConfig("OFSTERR_ADDR").ConvertSigned();
            m_10mA.GainErrAddr = TranslateConfig("GAINERR_ADDR").ConvertSigned();

            // Config currents are in amps and are multiplied by 1000 to milliamps. An I_MAX of
            // 0.005 becomes 5 mA.
            if (Configs.ContainsKey("I_MAX")) m_10mA.IMax = TranslateConfig("I_MAX").ConvertSignedOrDouble() * 1000;
            if (Configs.ContainsKey("I_MIN")) m_10mA.IMin = TranslateConfig("I_MIN").ConvertSignedOrDouble() * 1000;
            if (Configs.ContainsKey("I_COEFF")) m_10mA.ICoeff = TranslateConfig("I_COEFF").ConvertSignedOrDouble();
            if (Configs.ContainsKey("I_DEFAULT")) m_10mA.IDefault = TranslateConfig("I_DEFAULT").ConvertSignedOrDouble() * 1000;
            if (Configs.ContainsKey("I_FLOATING")) m_10mA.Floating = TranslateConfig("I_FLOATING");

            m_2560mA.OfstErrAddr = TranslateConfig("OFSTERR_ADDR_800MA").ConvertSigned();
            m_2560mA.GainErrAddr = TranslateConfig("GAINERR_ADDR_800MA").ConvertSigned();

            if (Configs.ContainsKey("I_MAX_800MA")) m_2560mA.IMax = TranslateConfig("I_MAX_800MA").ConvertSignedOrDouble() * 1000;
            if (Configs.ContainsKey("I_MIN_800MA")) m_2560mA.IMin = TranslateConfig("I_MIN_800MA").ConvertSignedOrDouble() * 1000;
            if (Configs.ContainsKey("I_COEFF_800MA")) m_2560mA.ICoeff = TranslateConfig("I_COEFF_800MA").ConvertSignedOrDouble();
            if (Configs.ContainsKey("I_DEFAULT_800MA")) m_2560mA.IDefault = TranslateConfig("I_DEFAULT_800MA").ConvertSignedOrDouble() * 1000;
            if (Configs.ContainsKey("I_FLOATING_800MA")) m_2560mA.Floating = TranslateConfig("I_FLOATING_800MA");
        }

        /// <summary>
        /// Applies a range to an algorithm and then clamps its existing lower and upper limits into
        /// [IMin, IMax]. For example, switching to the default 10 mA range with an upper limit of
        /// 500 mA gives an upper limit of 10 mA, and a lower limit of 0 stays 0.
        /// </summary>
        private void SetValues(LoadControlAlgo algo, MD05_RangeInformation ri)
        {
            double old_min = algo.LoadCurrentLowerLimit_mA;
            double old_max = algo.LoadCurrentUpperLimit_mA;

            algo.LoadCurrentCoeff = ri.ICoeff;
            algo.LoadCurrentFloating = ri.Floating;
            algo.MinCurrent_mA = ri.IMin;
            algo.MaxCurrent_mA = ri.IMax;

            // Each limit is clamped separately. Values above IMax become IMax and values below
            // IMin become IMin.
            if (old_max > ri.IMax)
                algo.LoadCurrentUpperLimit_mA = ri.IMax;
            else if (old_max < ri.IMin)
                algo.LoadCurrentUpperLimit_mA = ri.IMin;
            else
                algo.LoadCurrentUpperLimit_mA = old_max;


            if (old_min > ri.IMax)
                algo.LoadCurrentLowerLimit_mA = ri.IMax;
            else if (old_min < ri.IMin)
                algo.LoadCurrentLowerLimit_mA = ri.IMin;
            else
                algo.LoadCurrentLowerLimit_mA = old_min;

            // Refreshes the slider after the limits change.
            algo.UpdateHTrackBar();
        }

        private void ToggleButtonChanged(object sender, EventArgs e)
        {
            bool checked_ = ((LoadControlAlgo)sender).ToggleButtonChecked;
            LoadControlAlgo algo = ((LoadControlAlgo)sender);
            CmodComm.PinInfo inPin = CmodComm.GPIOGetInfo(LoadControlGPIO);
            CmodComm.PinState chargerCtrlPinState = default(CmodComm.PinState);

            // The checked state selects the high range: Ciout 1996 with the pin driven High. The
            // unchecked state uses Ciout 498002 with the pin driven Low.
            if (checked_) // 2560mA
            {
                CioutDec = 1996;
                chargerCtrlPinState = CmodComm.PinState.High;

            }
            else // 10mA
            {
                CioutDec = 498002;
                chargerCtrlPinState = CmodComm.PinState.Low;
            }

            try
            {
                // The range limits and EEPROM codes are applied only after the pin write returns.
                // If it throws, the error box is shown and the algorithm keeps its old limits.
                inPin.Write(CmodComm, chargerCtrlPinState, true);
                SetValues(algo, checked_ ? m_2560mA : m_10mA);
                NotifyEnableChecked(algo);
            }
            catch (Exception ex)
            {
                ErrMsgBox.Show(this.FindForm(), ex, "GPIO " + (checked_ ? "High" : "Low"), TelneVoFontType.ResultsSmall);
            }
        }

    }

}
