/*
 * Loads the model-gauge register layout and its lock and unlock command sequences from the
 * LDMDL_CONFIG section of the extension UI data, and moves the model data table between memory and
 * the device one row at a time in bursts. Initialize must run before any other member, because
 * every property and loader reads the fields it sets. Configuration names can be raw register
 * expressions or aliases in either direction of the alias table, and TranslateRegisterAlias
 * resolves them. When the unlock counter's status changes, a handler writes the unlock or lock
 * commands and polls the device until it answers.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using TelneVo.Data;
using static TelneVo.Data.ProgramData;
using TelneVo.Library;

namespace TelneVo.Extensions.ModelGauge
{
    static class ModelData
    {
        private static ExtUIData s_ExtUIData = null;
        private static PublicStringIndexedDictionaryType<string> s_RegisterAliases = null;

        private static Slave ModelGaugeSlave => s_ExtUIData.DefaultSlave;
        private static Slave ModelGaugeNVSlave => s_ExtUIData.DefaultNVSlave;
        /// <summary>
        /// When BoolValue changes, StatusChanged fires, and Initialize wires that event to
        /// onModelDataUnlockedStatusChanged. Callers get a flag for it through
        /// GetUnlockOneTimeFlag.
        /// </summary>
        private static BoolCounter s_ModelDataUnlocked = new BoolCounter();
        private static RegisterValuePairList<int> s_ModelDataUnlockCommands = null;
        private static RegisterValuePairList<int> s_ModelDataLockCommands = null;

        /// <summary>
        /// This is evaluated again on every read, and each loader below looks up its own named
        /// child in it.
        /// </summary>
        private static IEnumerable<ExtUIDataItem> LoadModelConfigs => s_ExtUIData["LDMDL_CONFIG"].ChildrenOrEmpty();

        private static Register[] s_RewritingRegisters = null;
        public static int NumOfRows => s_ModelDataRegisters.Length;
        /// <summary>
        /// Uses the width of the first row, which Initialize checks every row against. For example,
        /// 4 rows of 16 registers give NumOfRegisters = 64.
        /// </summary>
        public static int NumOfColumns => s_ModelDataRegisters[0].Length;
        public static int NumOfRegisters => NumOfRows * NumOfColumns;
        public static Register[] Rewritings => s_RewritingRegisters;

        private static Register[][] s_ModelDataRegisters = null;
        public static Register[][] RegisterTable => s_ModelDataRegisters;

        public static void Initialize(ExtUIData extUIData)
        {
            s_ExtUIData = extUIData;

            // The alias table has to exist before the command and row loaders run, because they
            // resolve names through TranslateRegisterAlias.
            s_RegisterAliases = new PublicStringIndexedDictionaryType<string>(true, default(string), loadRegisterAliases("ALIAS"));

            s_ModelDataUnlockCommands = new RegisterValuePairList<int>(loadCommandRegisterValuePairs("UNLOCK").ToArray());
            s_ModelDataLockCommands = new RegisterValuePairList<int>(loadCommandRegisterValuePairs("LOCK").ToArray());
            // Removing the handler before adding it keeps a single subscription if Initialize is
            // called more than once.
            s_ModelDataUnlocked.StatusChanged -= onModelDataUnlockedStatusChanged;
            s_ModelDataUnlocked.StatusChanged += onModelDataUnlockedStatusChanged;

            s_RewritingRegisters = loadRewritingRegisters("REWRITE").ToArray();
            s_ModelDataRegisters = loadModelDataRegisters("DATA_ROW").ToArray();

            // An empty table would make NumOfColumns index past the end of the array, so it is
            // rejected here.
            if (s_ModelDataRegisters.NullOrEmpty())
            {
                throw Exceptions.New<KeyNotFoundException>("DATA_ROW item is not found.");
            }
            // Equal row widths let WriteRegisters take values in row-major order with one running
            // index.
            if (s_ModelDataRegisters.Any(_registerRow => _registerRow.Length != NumOfColumns))
            {
                throw Exceptions.New<FormatException>("DATA_ROW format is not valid.");
            }
        }

        private static bool anyRegister(Func<Register, bool> predicate)
        {
            foreach (var _registerRow in RegisterTable)
            {
                if (_registerRow.Any(predicate))
                {
                    return true;
                }
            }
            return false;
        }

        public static DisposableFlag GetUnlockOneTimeFlag() => s_ModelDataUnlocked.GetOneTimeFlag();

        /// <summary>
        /// Makes up to 10 attempts. Each one burst-writes the unlock commands, waits 100 µs, reads
        /// them back and succeeds once the first command register reads 0. If every attempt fails,
        /// it throws.
        /// </summary>
        public static void Unlock()
        {
            for (int _count = 0; _count < 10; _count++)
            {
                s_ModelDataUnlockCommands.WriteDev(burst: true);
                Delay.Microseconds(100);
                s_ModelDataUnlockCommands.ReadDev();
                if (s_ModelDataUnlockCommands.Registers.FirstOrDefault().IntValue == 0)
                {
                    return;
                }
            }

            throw Exceptions.New<Exception>("Couldn't unlock model access.");
        }
        
        /// <summary>
        /// Uses the same 10-attempt write, wait and read loop as Unlock, but the first lock command
        /// register must read back 0x0e.
        /// </summary>
        public static void Lock()
        {
            for (int _count = 0; _count < 10; _count++)
            {
                s_ModelDataLockCommands.WriteDev(burst: true);
                Delay.Microseconds(100);
                s_ModelDataLockCommands.ReadDev();
                if (s_ModelDataLockCommands.Registers.FirstOrDefault().IntValue == 0x0e)
                {
                    return;
                }
            }
            throw Exceptions.New<Exception>("Couldn't lock model access.");
        }

        private static IEnumerable<KeyValuePair<string, string>> loadRegisterAliases(string configName)
        {
            var _registerAliasList = LoadModelConfigs.NamedSingle(configName).ChildrenOrEmpty().Named();
            foreach (var _registerAliasItem in _registerAliasList)
            {
                yield return new KeyValuePair<string, string>(_registerAliasItem.Name, _registerAliasItem.Value);
            }
        }

        /// <summary>
        /// Each child's Name is resolved to a register on the default slave, and its Value is
        /// parsed with ConvertSigned.
        /// </summary>
        private static IEnumerable<RegisterValuePair<int>> loadCommandRegisterValuePairs(string commandName)
        {
            var _commandRegisterItems = LoadModelConfigs.NamedSingle(commandName).ChildrenOrEmpty().Named();
            foreach (var _commandRegisterItem in _commandRegisterItems)
            {
                var _register = TranslateRegisterAlias(_commandRegisterItem.Name, ModelGaugeSlave);
                var _value = _commandRegisterItem.Value.ConvertSigned();
                yield return new RegisterValuePair<int>(_register, _value);
            }
        }

        public static void ReadRegisters()
        {
            foreach (var _registerRow in RegisterTable)
            {
                // The one-time flag from the row's value-changed tap is held only while the burst
                // read runs, and the using block releases it.
                using (_registerRow.ValueChangedEventTap().GetOneTimeFlag())
                {
                    _registerRow.BurstReadDev();
                }
            }
        }

        /// <summary>
        /// Consumes modelData in row-major order and needs at least NumOfRegisters values;
        /// ElementAt throws if it runs short. For example, with 2 rows of 3, row 0 takes items 0–2
        /// and row 1 takes items 3–5. Each row's values are set in memory first, then written in
        /// one burst.
        /// </summary>
        public static void WriteRegisters(IEnumerable<int> modelData)
        {
            int _index = 0;
            foreach (var _registerRow in RegisterTable)
            {
                using (_registerRow.ValueChangedEventTap().GetOneTimeFlag())
                {
                    foreach (var _register in _registerRow)
                    {
                        _register.IntValue = modelData.ElementAt(_index++);
                    }
                    _registerRow.BurstWriteDev();
                }
            }
        }

        private static IEnumerable<Register> loadRewritingRegisters(string configName)
        {
            foreach (var _registerAliasItem in LoadModelConfigs.NamedSingle(configName).ChildrenOrEmpty())
            {
                // REWRITE entries are resolved from the item's Value, not its Name, on the default
                // slave.
                var _register = TranslateRegisterAlias(_registerAliasItem.Value);
                yield return _register;
            }
        }

        /// <summary>
        /// Tries three lookups in order: the text as a register expression, then the text as an
        /// alias key mapped to its expression, then the text as an alias value mapped back to its
        /// key. If key K maps to expression E, passing E matches on the first try and passing K on
        /// the second.
        /// </summary>
        public static Register TranslateRegisterAlias(string alias, Slave slave = null, bool errorIfNotFound = true)
        {
            slave = slave ?? ModelGaugeSlave;
            if (ProgramData.TryParseRegisterExpression(alias, out var _register, slave)) return _register;
            if (ProgramData.TryParseRegisterExpression(s_RegisterAliases[alias], out _register, slave)) return _register;
            if (ProgramData.TryParseRegisterExpression(s_RegisterAliases.KeyOf(alias), out _register, slave)) return _register;
            if (errorIfNotFound)
            {
                throw Exceptions.New<KeyNotFoundException>("Could not find Register by \"{0}\".", alias);
            }
            return null;
        }
        
        public static Register TranslateNVRegisterAlias(string alias, Slave slave = null, bool errorIfNotFound = true)
        {
            // Runs the same three-step lookup as TranslateRegisterAlias, but against
            // ModelGaugeNVSlave.
            slave = ModelGaugeNVSlave;
            if (ProgramData.TryParseRegisterExpression(alias, out var _register, slave)) return _register;
            if (ProgramData.TryParseRegisterExpression(s_RegisterAliases[alias], out _register, slave)) return _register;
            if (ProgramData.TryParseRegisterExpression(s_RegisterAliases.KeyOf(alias), out _register, slave)) return _register;
            if (errorIfNotFound)
            {
                throw Exceptions.New<KeyNotFoundException>("Could not find Register by \"{0}\".", alias);
            }
            return null;
        }

        private static IEnumerable<Register[]> loadModelDataRegisters(string configName)
        {
            foreach (var _registerAliasItem in LoadModelConfigs.NamedSingle(configName).ChildrenOrEmpty())
            {
                var _registerRow = loadModelDataRowRegisters(_registerAliasItem.Value);
                yield return _registerRow;
            }
        }

        /// <summary>
        /// First parses the text as a range expression. If that fails, it replaces a leading alias
        /// key with its value and reparses, then replaces a leading alias value with its key. The
        /// first alias that yields a parse wins, in dictionary enumeration order. If nothing
        /// parses, it throws KeyNotFoundException with no message.
        /// </summary>
        private static Register[] loadModelDataRowRegisters(string expr)
        {
            if (ProgramData.TryParseRegisterRangeExpression(expr, out var _registers, ModelGaugeSlave)) return _registers;

            foreach (var _registerAliasItem in s_RegisterAliases)
            {
                if (expr.StartsWith(_registerAliasItem.Key) &&
                    ProgramData.TryParseRegisterRangeExpression(_registerAliasItem.Value + expr.RemoveHead(_registerAliasItem.Key.Length), out _registers, ModelGaugeSlave))
                {
                    return _registers;
                }
            }
            foreach (var _registerAliasItem in s_RegisterAliases)
            {
                if (expr.StartsWith(_registerAliasItem.Value) &&
                    ProgramData.TryParseRegisterRangeExpression(_registerAliasItem.Key + expr.RemoveHead(_registerAliasItem.Value.Length), out _registers, ModelGaugeSlave))
                {
                    return _registers;
                }
            }

            throw Exceptions.New<KeyNotFoundException>();
        }

        /// <summary>
        /// A true BoolValue runs Unlock and false runs Lock, so an exception from either one
        /// propagates out of the status change.
        /// </summary>
        private static void onModelDataUnlockedStatusChanged(object sender, EventArgs e)
        {
            if (s_ModelDataUnlocked.BoolValue)
            {
                Unlock();
            }
            else
            {
                Lock();
            }
        }
    }
}
