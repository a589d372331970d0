/*
 * Card-writing dialog: the data to write is fixed in the constructor, the reader state is shown on
 * load, and each Escribir click checks reader and card again before writing through one
 * NfcService, which is disposed when the window closes.
 */
using System.Windows;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.Views
{
    /// <summary>
    /// Writes a general member's barcode (or, without one, its number) to a MIFARE card on the
    /// PC/SC reader. DialogResult is true once the data is written and verified.
    /// </summary>
    public partial class NfcWriterWindow : Window
    {
        private readonly INfcService _nfc = new NfcService();
        private readonly string _dato;

        public NfcWriterWindow(AbonadoGeneral abonadoGeneral)
        {
            InitializeComponent();
            _dato = string.IsNullOrWhiteSpace(abonadoGeneral.CodigoBarras) ? abonadoGeneral.NumeroSocio : abonadoGeneral.CodigoBarras;
            SocioTexto.Text = $"{abonadoGeneral.NumeroSocio} - {abonadoGeneral.Nombre}";
            DatoTexto.Text = $"Dato a escribir: {_dato}";
            Closed += (_, _) => _nfc.Dispose();
            Loaded += async (_, _) => EstadoTexto.Text = (await _nfc.DetectReaderAsync()).Mensaje;
        }

        private async void Escribir_Click(object sender, RoutedEventArgs e)
        {
            // The button is off during the awaits so a second click cannot start another write;
            // finally turns it back on after every exit, early returns included.
            EscribirButton.IsEnabled = false;
            try
            {
                var lector = await _nfc.DetectReaderAsync();
                // Reader and card are checked again on each click because either can change after
                // the window loaded.
                if (!lector.Disponible) { EstadoTexto.Text = lector.Mensaje; return; }

                var presencia = await _nfc.IsCardPresentAsync();
                if (!presencia.TarjetaPresente) { EstadoTexto.Text = presencia.Mensaje; return; }

                EstadoTexto.Text = "Escribiendo...";
                var escritura = await _nfc.WriteDataAsync(_dato);
                EstadoTexto.Text = escritura.Mensaje;
                // A failed write leaves the window open with the service's message, so the user
                // can try again.
                if (escritura.Exitoso) DialogResult = true;
            }
            finally
            {
                EscribirButton.IsEnabled = true;
            }
        }
    }
}
