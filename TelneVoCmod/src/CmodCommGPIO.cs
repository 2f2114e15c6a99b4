/*
 * Models the module's GPIO pins and drives them. Each PinInfo keeps name, bank and pin number,
 * plus alias, direction and state as observable keys. Its Read, Write and Toggle calls go through
 * readCmodPinState and writeCmodPinState under s_Mutex. These send a bank-select PinWrite only
 * when the bank differs from the last one selected, then read or set the pin. The pin list comes
 * from HWInfo, so it is empty while HWInfo is null.
 */
using TelneVo.Library;
using TelneVo.User;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TelneVo.Cmod
{
    using LogCenter = Library.LogCenter;

    public partial class CmodComm
    {
        public class PinInfo : ObservableContainer, INameable
        {
            public const char NameSeparator = '/';

            public string Name { get; private set; }
            public uint Bank { get; private set; }
            public uint Pin { get; private set; }

            public string Alias
            {
                get { return GetObservable<string>("Alias"); }
                set { SetObservable<string>("Alias", value); }
            }

            public PinDir Dir
            {
                get { return GetObservable<PinDir>("Dir"); }
                internal set { SetObservable<PinDir>("Dir", value); }
            }

            public PinState State
            {
                get { return GetObservable<PinState>("State"); }
                internal set { SetObservable<PinState>("State", value); }
            }

            /// <summary>
            /// A new pin starts as an input with state NotSet until it is read or written.
            /// </summary>
            internal PinInfo(string name, uint bank, uint id, string alias = null)
                : base(notifyWhenPropertyChanged: true)
            {
                Name = name;
                Bank = bank;
                Pin = id;

                AddKey<string>("Alias", alias, true);
                AddKey<PinDir>("Dir", PinDir.In, true);
                AddKey<PinState>("State", PinState.NotSet, true);
            }

            /// <summary>
            /// Hints that are not meaningful never match. Otherwise the whole name is compared
            /// regardless of case, then each '/'-separated part, so "P0.0/K1" can be found as
            /// "P0.0" or as "K1".
            /// </summary>
            public bool MatchName(string hint)
            {
                if (hint.IsNotMeaningful())
                    return false;

                if (Name.InsensitivelyEquals(hint))
                    return true;

                return Name.Split(new char[] { NameSeparator }, StringSplitOptions.RemoveEmptyEntries)
                            .InsensitivelyContains(hint);
            }

            /// <summary>
            /// Only the cached Dir changes; nothing is sent to the module. Read and Write check
            /// this value unless changeDir is set.
            /// </summary>
            public void SetDir(CmodComm cmodComm, PinDir dir)
            {
                Dir = dir;
            }

            public PinState Read(CmodComm cmodComm, bool changeDir = false)
            {
                using (PropertyChangedEventTap.GetOneTimeFlag())
                {
                    // A pin marked as output can be read only with changeDir, which then marks it
                    // as input.
                    if (Dir != PinDir.In && !changeDir)
                        throw Exceptions.New<System.InvalidOperationException>();

                    Dir = PinDir.In;
                    State = cmodComm.readCmodPinState(Bank, Pin);

                    return State;
                }
            }

            public void Write(CmodComm cmodComm, PinState state, bool changeDir = false)
            {
                using (PropertyChangedEventTap.GetOneTimeFlag())
                {
                    if (Dir != PinDir.Out && !changeDir)
                        throw Exceptions.New<System.InvalidOperationException>();

                    // The hardware write comes first, so if it throws, Dir and State keep their
                    // old values. A NotSet state sends nothing but is still stored, together with
                    // Dir Out.
                    cmodComm.writeCmodPinState(Bank, Pin, state);

                    Dir = PinDir.Out;
                    State = state;
                }
            }

            public void Toggle(CmodComm cmodComm, bool changeDir = false)
            {
                // Toggling needs a known level, for example after a Read; a pin still NotSet
                // throws.
                if (State == PinState.NotSet)
                    throw Exceptions.New<System.InvalidOperationException>();

                Write(cmodComm, State == PinState.Low ? PinState.High : PinState.Low, changeDir);
            }
        }

        public enum PinDir { In, Out }

        public enum PinState { NotSet = -1, Low, High }

        public event EventHandler<CmodCommGPIOStatusChangedEventArgs> GPIOStatusChanged;

        /// <summary>
        /// uint.MaxValue means no bank is selected, so the first selectCmodPinBank always sends the
        /// bank command.
        /// </summary>
        private uint m_SelectedGPIOBank = uint.MaxValue;

        public IEnumerable<PinInfo> GPIOInfos
        {
            get
            {
                if (HWInfo != null)
                {
                    return HWInfo.PinInfos;
                }

                return Enumerable.Empty<PinInfo>();
            }
        }

        public PinInfo GPIOGetInfo(string name)
        {
            // SingleOrDefault returns null when no pin matches and throws when more than one
            // matches.
            return GPIOInfos.SingleOrDefault(_gpioInfo => _gpioInfo.MatchName(name));
        }

        private void connectGPIOIF()
        {
            // Forgetting the selected bank forces a fresh bank command. Each pin is then read with
            // changeDir, so all pins become inputs holding their current level.
            m_SelectedGPIOBank = uint.MaxValue;

            foreach (var _gpioPin in GPIOInfos)
            {
                _gpioPin.Read(this, true);
            }
        }

        private void disconnectGPIOIF()
        {
            /// nothing required...
        }

        private void selectCmodPinBank(uint bank)
        {
            lock (s_Mutex)
            {
                // The cache is updated only after the module accepts the command, so a failed
                // select is sent again next time. The caller may already hold s_Mutex; a Monitor
                // lock can be re-entered by the same thread.
                if (m_SelectedGPIOBank == bank)
                    return;

                if (!CmodCommLib.PinWrite((int)CmodPinWriteRead.OP_SETPINBANK, (int)bank))
                    throw Exceptions.New<System.IO.IOException>("Cannot select GPIO bank {0}.", bank);

                m_SelectedGPIOBank = bank;
            }
        }

        private PinState readCmodPinState(uint bank, uint pin)
        {
            lock (s_Mutex)
            {
                selectCmodPinBank(bank);

                // Any result other than 1 or 0 is reported as NotSet, not thrown.
                switch (CmodCommLib.PinRead((int)pin))
                {
                    case 1:
                        return PinState.High;
                    case 0:
                        return PinState.Low;
                    default:
                        return PinState.NotSet;
                }
            }
        }

        private void writeCmodPinState(uint bank, uint pin, PinState pinState)
        {
            lock (s_Mutex)
            {
                int state;

                if (pinState == PinState.Low)
                    state = (int)CmodPinWriteRead.OP_GPIO_CLR;
                else if (pinState == PinState.High)
                    state = (int)CmodPinWriteRead.OP_GPIO_SET;
                else
                    return;

                selectCmodPinBank(bank);

                if (!CmodCommLib.PinWrite((int)pin, state))
                    throw Exceptions.New<System.IO.IOException>("Cannot write GPIO pin {0}.", pin);
            }
        }

        private void GPIOInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is cast to PinInfo, so this handler fits only PropertyChanged events
            // raised by pins.
            GPIOStatusChanged.SafeInvoke(this, new CmodCommGPIOStatusChangedEventArgs((PinInfo)sender));
        }
    }
}
