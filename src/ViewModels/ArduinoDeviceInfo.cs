/*
 * Describes one serial device choice for a list: its port, baud rate, optional description and a
 * selection flag.
 */
namespace ClubManager.ViewModels
{
    public class ArduinoDeviceInfo : BaseViewModel
    {
        public string Port { get; }
        public int Baud { get; }
        public string Description { get; }
        /// <summary>
        /// For example "COM3 @ 9600", with " - " and the description appended only when the
        /// description is not blank.
        /// </summary>
        public string Display => $"{Port} @ {Baud}{(string.IsNullOrWhiteSpace(Description) ? "" : " - " + Description)}";

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public ArduinoDeviceInfo(string port, int baud, string description)
        {
            Port = port;
            Baud = baud;
            Description = description;
        }
    }
}
