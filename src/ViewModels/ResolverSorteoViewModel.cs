/*
 * Resolves a draw one prize at a time. It loads the draw's participants and prizes, lets the user
 * pick an available prize, optionally generate a random number range, and pick or generate a
 * number. It then looks up the participant holding that number and saves them as the prize's
 * winner. Data flows from CargarDatos into the private lists and PremiosDisponibles, and
 * BuscarGanador sets _ganadorEncontrado, which ConfirmarGanador requires before it writes to the
 * database. Any change of prize, method, number or range runs LimpiarResultado, so the search must
 * be repeated before confirming. When no prize remains, the draw is marked resolved and the window
 * is asked to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

public class ResolverSorteoViewModel : BaseViewModel
{
    /// <summary>
    /// Draw passed in by the caller. Its Id, Nombre, NumeroInicial, NumerosPorTira and
    /// MetodoResolucion are read from here, while participants and prizes come from the copy
    /// reloaded in CargarDatos.
    /// </summary>
    private readonly Sorteo _sorteo;
    /// <summary>
    /// Empty until CargarDatos finishes, because that runs asynchronously from the constructor;
    /// until then GenerarRangoAleatorio returns early and BuscarGanador finds no one.
    /// </summary>
    private List<ParticipanteSorteo> _participantes = new();
    private List<PremioSorteo> _premios = new();
    public ObservableCollection<PremioSorteo> PremiosDisponibles { get; } = new();
    /// <summary>
    /// Winners saved while this window is open; whether it holds any is the value CerrarCommand
    /// passes to RequestClose.
    /// </summary>
    private readonly List<GanadorSorteo> _ganadoresConfirmados = new();

    private PremioSorteo? _premioSeleccionado;
    private bool _usarRango = true;
    private bool _usarNumeroExacto = false;
    private string _rangoDesde = "";
    private string _rangoHasta = "";
    private string _rangoInfo = "";
    private string _numeroSeleccionado = "";
    private bool _mostrarResultado = false;
    private bool _mostrarSinGanador = false;
    private string _numeroGanadorTexto = "";
    private string _ganadorNombre = "";
    private string _ganadorDetalle = "";
    private string _metodoTexto = "";
    private string _sinGanadorTexto = "";
    /// <summary>
    /// Set only by BuscarGanador and cleared by LimpiarResultado; ConfirmarGanador does nothing
    /// while it is null.
    /// </summary>
    private ParticipanteSorteo? _ganadorEncontrado;
    private string _infoTexto = "";

    /// <summary>
    /// Raised with true when at least one winner was saved here, either on close or right after the
    /// last prize is assigned.
    /// </summary>
    public event Action<bool>? RequestClose;

    public string WindowTitle => $"Resolver Sorteo — {_sorteo.Nombre}";
    public string NombreSorteo => _sorteo.Nombre;

    public PremioSorteo? PremioSeleccionado
    {
        get => _premioSeleccionado;
        set { SetProperty(ref _premioSeleccionado, value); LimpiarResultado(); }
    }

    public bool UsarRango
    {
        get => _usarRango;
        set { SetProperty(ref _usarRango, value); OnPropertyChanged(nameof(PasoNumero)); LimpiarResultado(); }
    }

    public bool UsarNumeroExacto
    {
        get => _usarNumeroExacto;
        set { SetProperty(ref _usarNumeroExacto, value); OnPropertyChanged(nameof(PasoNumero)); LimpiarResultado(); }
    }

    /// <summary>
    /// Step label for the number field: it is the second step when a range is chosen first,
    /// otherwise the first.
    /// </summary>
    public string PasoNumero => UsarRango ? "2" : "1";

    // A new number or range clears the winner found, so Confirmar stores only the one found for it.
    public string RangoDesde { get => _rangoDesde; set { if (SetProperty(ref _rangoDesde, value)) LimpiarResultado(); } }
    public string RangoHasta { get => _rangoHasta; set { if (SetProperty(ref _rangoHasta, value)) LimpiarResultado(); } }
    public string RangoInfo { get => _rangoInfo; set => SetProperty(ref _rangoInfo, value); }
    public string NumeroSeleccionado { get => _numeroSeleccionado; set { if (SetProperty(ref _numeroSeleccionado, value)) LimpiarResultado(); } }
    public bool MostrarResultado { get => _mostrarResultado; set => SetProperty(ref _mostrarResultado, value); }
    public bool MostrarSinGanador { get => _mostrarSinGanador; set => SetProperty(ref _mostrarSinGanador, value); }
    public string NumeroGanadorTexto { get => _numeroGanadorTexto; set => SetProperty(ref _numeroGanadorTexto, value); }
    public string GanadorNombre { get => _ganadorNombre; set => SetProperty(ref _ganadorNombre, value); }
    public string GanadorDetalle { get => _ganadorDetalle; set => SetProperty(ref _ganadorDetalle, value); }
    public string MetodoTexto { get => _metodoTexto; set => SetProperty(ref _metodoTexto, value); }
    public string SinGanadorTexto { get => _sinGanadorTexto; set => SetProperty(ref _sinGanadorTexto, value); }
    /// <summary>
    /// Derived from the two result flags, so each method that changes them raises PuedeResolver by
    /// hand.
    /// </summary>
    public bool PuedeResolver => !MostrarResultado && !MostrarSinGanador;
    public string InfoTexto { get => _infoTexto; set => SetProperty(ref _infoTexto, value); }

    public ICommand GenerarRangoCommand { get; }
    public ICommand GenerarNumeroCommand { get; }
    public ICommand BuscarGanadorCommand { get; }
    public ICommand ConfirmarCommand { get; }
    public ICommand CerrarCommand { get; }

    public ResolverSorteoViewModel(Sorteo sorteo)
    {
        _sorteo = sorteo;

        GenerarRangoCommand = new RelayCommand(GenerarRangoAleatorio, null);
        GenerarNumeroCommand = new RelayCommand(GenerarNumeroAleatorio, null);
        BuscarGanadorCommand = new RelayCommand(BuscarGanador, null);
        ConfirmarCommand = new RelayCommand(ConfirmarGanador, null);
        CerrarCommand = new RelayCommand(() => RequestClose?.Invoke(_ganadoresConfirmados.Count > 0), null);

        // Both flags come from MetodoResolucion; for any other method both stay false, and a
        // generated number then spans all participants' numbers.
        UsarRango = sorteo.MetodoResolucion == MetodoResolucion.RangoYNumero;
        UsarNumeroExacto = sorteo.MetodoResolucion == MetodoResolucion.NumeroExacto;
        CargarDatos();
    }

    /// <summary>
    /// Declared async void so the constructor can start it without awaiting; the view fills in when
    /// the query returns, and errors are shown in a dialog instead of being thrown.
    /// </summary>
    private async void CargarDatos()
    {
        try
        {
            using var ctx = new ClubDbContext();
            // Prizes are loaded ordered by Orden together with their winners, so
            // PremiosDisponibles keeps that order and each prize's winner count is known.
            var sorteo = await ctx.Sorteos
                .Include(s => s.Premios.OrderBy(p => p.Orden)).ThenInclude(p => p.Ganadores)
                .Include(s => s.Participantes)
                .FirstOrDefaultAsync(s => s.Id == _sorteo.Id);

            // An unknown Id leaves every list empty and shows no message.
            if (sorteo == null) return;

            _participantes = sorteo.Participantes.ToList();
            _premios = sorteo.Premios.ToList();

            PremiosDisponibles.Clear();
            // A prize is offered while it has fewer winners than its Cantidad.
            foreach (var p in _premios.Where(p => p.Ganadores.Count < p.Cantidad)) PremiosDisponibles.Add(p);
            PremioSeleccionado = PremiosDisponibles.FirstOrDefault();

            // Min over a nullable selector yields null when no participant has a NumeroDesde,
            // which falls back to NumeroInicial; the Max on the next line works the same way.
            int min = _participantes.Where(p => p.NumeroDesde.HasValue).Min(p => p.NumeroDesde) ?? _sorteo.NumeroInicial;
            int max = _participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta) ?? _sorteo.NumeroInicial;
            InfoTexto = $"{_participantes.Count} participantes · Números {min} – {max} · {_premios.Count} premios";
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show("Error: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Hides any shown result and forgets the winner found, so ConfirmarGanador cannot save a
    /// result that belongs to earlier inputs.
    /// </summary>
    private void LimpiarResultado()
    {
        MostrarResultado = false;
        MostrarSinGanador = false;
        _ganadorEncontrado = null;
        OnPropertyChanged(nameof(PuedeResolver));
    }

    private void GenerarRangoAleatorio()
    {
        if (_participantes.Count == 0) return;

        int min = _participantes.Where(p => p.NumeroDesde.HasValue).Min(p => p.NumeroDesde) ?? _sorteo.NumeroInicial;
        int max = _participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta) ?? _sorteo.NumeroInicial;

        // The range length is the larger of one strip and a fifth of all numbers, capped at the
        // full span. Example: numbers 1–100 with NumerosPorTira 10 give a total of 100 and a size
        // of max(10, 20) = 20; the start is drawn from 1 to 80, so a start of 30 yields 30–49.
        int totalNumeros = max - min + 1;
        int tamañoRango = Math.Max(_sorteo.NumerosPorTira, totalNumeros / 5);
        if (tamañoRango > totalNumeros) tamañoRango = totalNumeros;

        int inicio = CryptoRandom(min, max - tamañoRango + 1);
        // Setting these clears any earlier result through the property setters.
        RangoDesde = inicio.ToString();
        RangoHasta = (inicio + tamañoRango - 1).ToString();
        RangoInfo = $"Rango generado: {RangoDesde} – {RangoHasta} ({tamañoRango} números)";
    }

    private void GenerarNumeroAleatorio()
    {
        // With a range, the number is drawn inclusively between its bounds; an unparsable or
        // reversed range leaves the number unchanged.
        if (UsarRango && int.TryParse(RangoDesde, out int d) && int.TryParse(RangoHasta, out int h) && d <= h)
        {
            NumeroSeleccionado = CryptoRandom(d, h + 1).ToString();
        }
        else if (!UsarRango && _participantes.Count > 0)
        {
            // Without a range, the number is drawn from the lowest to the highest number held by
            // any participant, both inclusive.
            int min = _participantes.Where(p => p.NumeroDesde.HasValue).Min(p => p.NumeroDesde) ?? _sorteo.NumeroInicial;
            int max = _participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta) ?? _sorteo.NumeroInicial;
            NumeroSeleccionado = CryptoRandom(min, max + 1).ToString();
        }
    }

    /// <summary>
    /// Returns a value in [min, maxExclusive) from four cryptographic random bytes taken modulo the
    /// span, or min when the span is empty. Example: min 5 and maxExclusive 15 give a range of 10,
    /// and a random value of 1234 gives 1234 % 10 + 5 = 9.
    /// </summary>
    private static int CryptoRandom(int min, int maxExclusive)
    {
        if (maxExclusive <= min) return min;
        uint range = (uint)(maxExclusive - min);
        uint val = BitConverter.ToUInt32(System.Security.Cryptography.RandomNumberGenerator.GetBytes(4), 0);
        return (int)(val % range) + min;
    }

    /// <summary>
    /// Validates the prize, the number, and then the range if one is used, stopping with a warning
    /// at the first failure. Example: a range of 40–59 with the number 63 is rejected before any
    /// lookup.
    /// </summary>
    private void BuscarGanador()
    {
        if (PremioSeleccionado == null)
        {
            System.Windows.MessageBox.Show("Selecciona un premio.", "Aviso", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            return;
        }
        if (!int.TryParse(NumeroSeleccionado, out int numero))
        {
            System.Windows.MessageBox.Show("Introduce un número válido.", "Aviso", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            return;
        }

        int? rangoDesdeVal = null, rangoHastaVal = null;
        if (UsarRango)
        {
            if (!int.TryParse(RangoDesde, out int d) || !int.TryParse(RangoHasta, out int h) || d > h)
            {
                System.Windows.MessageBox.Show("El rango no es válido.", "Aviso", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            if (numero < d || numero > h)
            {
                System.Windows.MessageBox.Show($"El número {numero} no está dentro del rango {d}–{h}.", "Aviso", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }
            // Kept only to build MetodoTexto; both stay null for the exact-number method.
            rangoDesdeVal = d; rangoHastaVal = h;
        }

        // The winner is the first loaded participant for which TieneNumero returns true; if there
        // is none, the no-winner panel is shown instead.
        _ganadorEncontrado = _participantes.FirstOrDefault(p => p.TieneNumero(numero));

        if (_ganadorEncontrado != null)
        {
            MostrarResultado = true;
            MostrarSinGanador = false;
            NumeroGanadorTexto = $"Nº {numero}";
            GanadorNombre = _ganadorEncontrado.NombreCompleto;
            GanadorDetalle = $"Tira: {_ganadorEncontrado.NumeroDesde} – {_ganadorEncontrado.NumeroHasta}"
                           + (_ganadorEncontrado.Telefono != null ? $" · ☎ {_ganadorEncontrado.Telefono}" : "");
            MetodoTexto = UsarRango
                ? $"Método: Rango {rangoDesdeVal}–{rangoHastaVal} → Nº {numero}"
                : $"Método: Número exacto → Nº {numero}";
        }
        else
        {
            MostrarResultado = false;
            MostrarSinGanador = true;
            SinGanadorTexto = $"El número {numero} no está asignado a ningún participante.\nPrueba con otro número.";
        }
        OnPropertyChanged(nameof(PuedeResolver));
    }

    private async void ConfirmarGanador()
    {
        // A winner must have been found by BuscarGanador for the selected prize. Changing the
        // prize, the method, the number or the range clears it.
        if (_ganadorEncontrado == null || PremioSeleccionado == null) return;
        // Kept here: removing the prize from the bound list below can clear both.
        var premio = PremioSeleccionado;
        var ganador = _ganadorEncontrado;

        // BuscarGanador already parsed the number, and the range if used, because editing either
        // clears the winner found; without a range, rd and rh are not stored.
        int.TryParse(NumeroSeleccionado, out int numero);
        int.TryParse(RangoDesde, out int rd);
        int.TryParse(RangoHasta, out int rh);

        try
        {
            // A fresh context tracks the new winner and, when the last prize goes, the draw's
            // status change, and a single SaveChangesAsync call writes both.
            using var ctx = new ClubDbContext();
            var resultado = new GanadorSorteo
            {
                PremioId = premio.Id,
                ParticipanteId = ganador.Id,
                SorteoId = _sorteo.Id,
                FechaResolucion = DateTime.UtcNow,
                NumeroGanador = numero,
                RangoDesde = UsarRango ? rd : null,
                RangoHasta = UsarRango ? rh : null,
                MetodoUtilizado = UsarRango
                    ? $"Rango {rd}–{rh} → Nº {numero}"
                    : $"Número exacto → Nº {numero}"
            };
            ctx.GanadoresSorteo.Add(resultado);
            _ganadoresConfirmados.Add(resultado);

            // The prize leaves the list, once it has Cantidad winners, before the count check
            // below. The count decides whether this confirmation settles the draw.
            premio.Ganadores.Add(resultado);
            if (premio.Ganadores.Count >= premio.Cantidad) PremiosDisponibles.Remove(premio);

            // An empty list means every prize has reached its Cantidad, so the draw row is loaded
            // and marked Resuelto with the current UTC time.
            if (PremiosDisponibles.Count == 0)
            {
                var sorteoDb = await ctx.Sorteos.FindAsync(new object[] { _sorteo.Id });
                if (sorteoDb != null)
                {
                    sorteoDb.Estado = EstadoSorteo.Resuelto;
                    sorteoDb.FechaResolucion = DateTime.UtcNow;
                }
            }

            await ctx.SaveChangesAsync();
            System.Windows.MessageBox.Show(
                $"✅ Ganador guardado:\n\n🏆 {premio.Nombre}\n👤 {ganador.NombreCompleto}\n🎫 Nº {numero}",
                "Ganador confirmado",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

            // Resets the form for the next prize: these setters clear the result again, and the
            // next available prize, or null, becomes selected.
            LimpiarResultado();
            NumeroSeleccionado = "";
            RangoDesde = ""; RangoHasta = ""; RangoInfo = "";
            PremioSeleccionado = PremiosDisponibles.FirstOrDefault();

            if (PremiosDisponibles.Count == 0)
            {
                System.Windows.MessageBox.Show("🎉 ¡Todos los premios han sido asignados!\nEl sorteo queda resuelto.",
                    "Sorteo completado", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                // Closes with true because a winner was just saved.
                RequestClose?.Invoke(true);
            }
        }
        catch (Exception ex)
        {
            // Errors from the database or from the dialogs above end up here, and the form fields
            // are not reset.
            System.Windows.MessageBox.Show("Error al guardar: " + ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
