/*
 * Holds SPMI search criteria as strings and defines a generic view strategy whose Execute takes
 * those criteria and returns an ObservableCollection<T>, next to a settable DataSource of the same
 * type.
 */
using System.Collections.ObjectModel;

namespace ProtocolCoreModule.Interface
{
    /// <summary>
    /// Each criterion is a string auto-property and stays null until it is set.
    /// </summary>
    public class SearchParameterSPMI
    {
        public string Data { get; set; }

        public string ByteValue { get; set; }

        public string MID { get; set; }

        public string SlaveValue { get; set; }

        public string RegAddr { get; set; }

        public string Frequency { get; set; }

        public string Error { get; set; }

        public string Command { get; set; }
    }

    public interface IViewStrategy<T>
    {

        ObservableCollection<T> DataSource { get; set; }

        /// <summary>
        /// Fill entire command from the result files
        /// </summary>
        /// <returns></returns>
        ObservableCollection<T> Execute(SearchParameterSPMI search);
    }
}
