/*
 * Checks the requested count, opens its own ClubDbContext and hands the work to the static
 * CrearEntradas, which builds every new ticket in memory before a single save. CerrarCommand's
 * outcome reaches the window only through CloseAction: true after a successful save, false on
 * cancel. A failure leaves the window open with StatusMessage set and an error box shown.
 */
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Creates a batch of unused, unprinted tickets of one type, each with a barcode unique among
    /// all stored tickets. CloseAction(true) reports that tickets were created.
    /// </summary>
    public class NuevaEntradasMasivasViewModel : BaseViewModel
    {
        /// <summary>
        /// Inclusive upper bound checked by Crear: 5000 is accepted, 5001 is refused.
        /// </summary>
        public const int MaxCantidad = 5000;

        private readonly TipoEntrada _tipoEntrada;
        /// <summary>
        /// Count shown when the dialog opens.
        /// </summary>
        private int _cantidad = 10;
        private string _statusMessage = "";

        public NuevaEntradasMasivasViewModel(TipoEntrada tipoEntrada)
        {
            _tipoEntrada = tipoEntrada;
            CrearCommand = new RelayCommand(Crear);
            CancelarCommand = new RelayCommand(() => CloseAction?.Invoke(false));
        }

        public string SubTitle => $"Tipo: {_tipoEntrada.Nombre} | Precio: {_tipoEntrada.Precio:C}";

        public int Cantidad
        {
            get => _cantidad;
            set => SetProperty(ref _cantidad, value);
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public ICommand CrearCommand { get; }
        public ICommand CancelarCommand { get; }
        public Action<bool>? CloseAction { get; set; }

        private void Crear()
        {
            // Out-of-range values such as 0 or 5001 only show a warning; nothing is saved and the
            // window stays open.
            if (Cantidad < 1 || Cantidad > MaxCantidad)
            {
                MessageBox.Show($"La cantidad debe estar entre 1 y {MaxCantidad}.", "Validación",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                // A context per attempt, disposed whether the save succeeds or throws.
                using var context = new ClubDbContext();
                CrearEntradas(context, _tipoEntrada.Id, Cantidad);
                // Reached only after SaveChanges has returned.
                CloseAction?.Invoke(true);
            }
            catch (Exception ex)
            {
                StatusMessage = "Error al crear las entradas";
                MessageBox.Show("Error al crear las entradas: " + ex.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds cantidad tickets of the type in one SaveChanges, so a failure stores none. Codes come
        /// from UniqueBarcodeProvider and are checked against every stored ticket code and the batch.
        /// </summary>
        public static List<Entrada> CrearEntradas(ClubDbContext context, int tipoEntradaId, int cantidad)
        {
            // Every stored code is loaded once into memory, so this cost grows with the number of
            // stored tickets.
            var codigos = context.Entradas.Select(e => e.CodigoBarras).ToHashSet();
            var proveedor = new UniqueBarcodeProvider();
            // ToList makes the lambda run exactly once per ticket; without it, AddRange and the
            // returned list would each re-run the query, producing different entities with new
            // codes.
            var nuevas = Enumerable.Range(0, cantidad)
                .Select(_ => new Entrada
                {
                    TipoEntradaId = tipoEntradaId,
                    CodigoBarras = proveedor.GenerateUniqueInMemory(codigos),
                    Usada = false,
                    Impreso = false
                })
                .ToList();
            context.Entradas.AddRange(nuevas);
            context.SaveChanges();
            return nuevas;
        }
    }
}
