/*
 * Lists the tickets of one ticket type with a checkbox per row and applies bulk actions to the
 * checked rows. Each row's SelectionChanged leads to UpdateSelectionProperties, which republishes
 * the selected count and keeps the select-all box in step with the rows. Setting SelectAll pushes
 * its value down to every row. Every write opens its own short-lived context and saves, then
 * rebuilds the whole list from the database, which also clears the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    public class EntradasTipoViewModel : BaseViewModel
    {
        private readonly TipoEntrada _tipoEntrada;
        private System.Collections.ObjectModel.ObservableCollection<EntradaSelectableViewModel> _entradas;
        private EntradaSelectableViewModel? _selectedEntrada;
        private bool _selectAll;
        /// <summary>
        /// True only while UpdateSelectionProperties raises the SelectAll notification. If the
        /// setter runs during that window, it records the value but leaves the rows alone.
        /// </summary>
        private bool _updatingSelection = false;

        public EntradasTipoViewModel(TipoEntrada tipoEntrada)
        {
            _tipoEntrada = tipoEntrada;
            _entradas = new System.Collections.ObjectModel.ObservableCollection<EntradaSelectableViewModel>();
            InitializeCommands();
            LoadEntradas();
        }

        public System.Collections.ObjectModel.ObservableCollection<EntradaSelectableViewModel> Entradas
        {
            get => _entradas;
            set => SetProperty(ref _entradas, value);
        }

        public EntradaSelectableViewModel? SelectedEntrada
        {
            get => _selectedEntrada;
            set => SetProperty(ref _selectedEntrada, value);
        }

        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                if (_selectAll != value)
                {
                    _selectAll = value;
                    OnPropertyChanged();
                    // Only a change made from outside the internal sync reaches the rows, so
                    // syncing the header from the rows cannot feed back into them.
                    if (!_updatingSelection)
                    {
                        UpdateAllSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Recounted from the row flags on every read. The UI sees the new value only because
        /// UpdateSelectionProperties raises notifications for this property and for
        /// HasSelectedItems.
        /// </summary>
        public int SelectedCount => Entradas.Count(e => e.IsSelected);
        public bool HasSelectedItems => SelectedCount > 0;

        // Commands
        public ICommand NewEntradaCommand { get; private set; }
        public ICommand EditEntradaCommand { get; private set; }
        public ICommand DeleteEntradaCommand { get; private set; }
        public ICommand DeleteSelectedCommand { get; private set; }
        public ICommand MarkSelectedAsUsedCommand { get; private set; }
        public ICommand MarkSelectedAsNotUsedCommand { get; private set; }
        public ICommand MarkSelectedAsPrintedCommand { get; private set; }
        public ICommand MarkSelectedAsNotPrintedCommand { get; private set; }
        public ICommand ClearSelectionCommand { get; private set; }

        private void InitializeCommands()
        {
            NewEntradaCommand = new RelayCommand(NewEntradasMasivas);
            // Row commands take the row as their parameter and are disabled for null. EditEntrada
            // and DeleteEntrada still check for null themselves.
            EditEntradaCommand = new RelayCommand<EntradaSelectableViewModel>(EditEntrada, e => e != null);
            DeleteEntradaCommand = new RelayCommand<EntradaSelectableViewModel>(DeleteEntrada, e => e != null);
            // Every bulk command, including clearing, is enabled only while HasSelectedItems is
            // true, that is, while at least one row is checked.
            DeleteSelectedCommand = new RelayCommand(DeleteSelected, () => HasSelectedItems);
            MarkSelectedAsUsedCommand = new RelayCommand(MarkSelectedAsUsed, () => HasSelectedItems);
            MarkSelectedAsNotUsedCommand = new RelayCommand(MarkSelectedAsNotUsed, () => HasSelectedItems);
            MarkSelectedAsPrintedCommand = new RelayCommand(MarkSelectedAsPrinted, () => HasSelectedItems);
            MarkSelectedAsNotPrintedCommand = new RelayCommand(MarkSelectedAsNotPrinted, () => HasSelectedItems);
            ClearSelectionCommand = new RelayCommand(ClearSelection, () => HasSelectedItems);
        }

        /// <summary>
        /// Replaces every row with a fresh view model built from a new context and ordered by Id.
        /// Any earlier selection is lost, and the header state is recomputed at the end.
        /// </summary>
        private void LoadEntradas()
        {
            using (var context = new ClubDbContext())
            {
                var entradas = context.Entradas
                    .Where(e => e.TipoEntradaId == _tipoEntrada.Id)
                    .OrderBy(e => e.Id)
                    .ToList();

                // Clearing in place keeps the collection instance the view is bound to, instead of
                // assigning a new one through the setter.
                Entradas.Clear();
                foreach (var entrada in entradas)
                {
                    var selectableEntrada = new EntradaSelectableViewModel(entrada);
                    // This subscription keeps SelectedCount, HasSelectedItems and SelectAll
                    // current as single rows are ticked.
                    selectableEntrada.SelectionChanged += OnItemSelectionChanged;
                    Entradas.Add(selectableEntrada);
                }
                UpdateSelectionProperties();
            }
        }

        public void RefreshEntradas()
        {
            LoadEntradas();
        }

        private void NewEntradasMasivas()
        {
            var window = new Views.NuevaEntradasMasivasWindow(_tipoEntrada)
            {
                Owner = Application.Current.MainWindow
            };
            // Reloads only when the bulk-creation dialog returns true. A cancelled dialog leaves
            // the list as it is.
            if (window.ShowDialog() == true)
            {
                LoadEntradas();
            }
        }

        private void EditEntrada(EntradaSelectableViewModel entradaVm)
        {
            if (entradaVm == null) return;

            // Passing this view model lets the edit dialog call RefreshEntradas after saving or
            // cancelling, so no reload follows ShowDialog here.
            var window = new EntradaEditWindow(_tipoEntrada, entradaVm.Entrada, this)
            {
                Owner = Application.Current.MainWindow
            };
            window.ShowDialog();
        }

        private void DeleteEntrada(EntradaSelectableViewModel entradaVm)
        {
            if (entradaVm == null) return;

            var result = MessageBox.Show($"¿Eliminar la entrada '{entradaVm.Entrada.CodigoBarras}'?", 
                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                using (var context = new ClubDbContext())
                {
                    // The entity came from the context of an earlier LoadEntradas call, not this
                    // one. Remove attaches it to the new context marked as deleted, and
                    // SaveChanges deletes it by key.
                    context.Entradas.Remove(entradaVm.Entrada);
                    context.SaveChanges();
                    LoadEntradas();
                }
            }
        }

        private void DeleteSelected()
        {
            // The checked rows are captured once, so the count in the prompt and the rows deleted
            // are the same set.
            var selected = Entradas.Where(e => e.IsSelected).ToList();
            if (!selected.Any()) return;

            var result = MessageBox.Show($"¿Eliminar {selected.Count} entradas seleccionadas?", 
                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                using (var context = new ClubDbContext())
                {
                    foreach (var entrada in selected)
                    {
                        context.Entradas.Remove(entrada.Entrada);
                    }
                    // All deletions are sent in one SaveChanges call. The rebuild that follows
                    // also clears every checkbox.
                    context.SaveChanges();
                    LoadEntradas();
                }
            }
        }

        private void MarkSelectedAsUsed()
        {
            var selected = Entradas.Where(e => e.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var entradaVm in selected)
                {
                    // Unlike the deletes, each ticket is looked up by Id in the new context and
                    // that tracked copy is changed. Ids that no longer exist are skipped. The
                    // row's own Entrada object is not touched, so the displayed flag changes only
                    // through the LoadEntradas that follows.
                    var entrada = context.Entradas.Find(entradaVm.Entrada.Id);
                    if (entrada != null)
                    {
                        entrada.Usada = true;
                    }
                }
                context.SaveChanges();
                LoadEntradas();
            }
        }

        /// <summary>
        /// Same lookup-and-save pattern as MarkSelectedAsUsed, with Usada set to false.
        /// </summary>
        private void MarkSelectedAsNotUsed()
        {
            var selected = Entradas.Where(e => e.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var entradaVm in selected)
                {
                    var entrada = context.Entradas.Find(entradaVm.Entrada.Id);
                    if (entrada != null)
                    {
                        entrada.Usada = false;
                    }
                }
                context.SaveChanges();
                LoadEntradas();
            }
        }

        /// <summary>
        /// Same pattern again, setting Impreso instead of Usada.
        /// </summary>
        private void MarkSelectedAsPrinted()
        {
            var selected = Entradas.Where(e => e.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var entradaVm in selected)
                {
                    var entrada = context.Entradas.Find(entradaVm.Entrada.Id);
                    if (entrada != null)
                    {
                        entrada.Impreso = true;
                    }
                }
                context.SaveChanges();
                LoadEntradas();
            }
        }

        /// <summary>
        /// Same pattern, with Impreso set to false.
        /// </summary>
        private void MarkSelectedAsNotPrinted()
        {
            var selected = Entradas.Where(e => e.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var entradaVm in selected)
                {
                    var entrada = context.Entradas.Find(entradaVm.Entrada.Id);
                    if (entrada != null)
                    {
                        entrada.Impreso = false;
                    }
                }
                context.SaveChanges();
                LoadEntradas();
            }
        }

        private void ClearSelection()
        {
            // Each row that actually changes fires its SelectionChanged, which recomputes the
            // header state once per row. The call after the loop then recomputes it once more.
            foreach (var entrada in Entradas)
            {
                entrada.IsSelected = false;
            }
            UpdateSelectionProperties();
        }

        private void UpdateAllSelection()
        {
            foreach (var entrada in Entradas)
            {
                // The handler is detached while the row changes because the loop reads SelectAll
                // on every pass. Example: SelectAll is ticked with three rows unchecked. If the
                // handler stayed attached, checking the first row would sync the header, see only
                // 1 of 3 checked and reset SelectAll to false, and the next two rows would then be
                // set to false.
                entrada.SelectionChanged -= OnItemSelectionChanged;
                entrada.IsSelected = SelectAll;
                entrada.SelectionChanged += OnItemSelectionChanged;
            }
            UpdateSelectionProperties();
        }

        private void OnItemSelectionChanged()
        {
            UpdateSelectionProperties();
        }

        /// <summary>
        /// Raises the count notifications and derives the select-all state. That state is true only
        /// when the list is non-empty and every row is checked, so an empty list shows the box
        /// unchecked.
        /// </summary>
        private void UpdateSelectionProperties()
        {
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(HasSelectedItems));

            var allSelected = Entradas.Any() && Entradas.All(e => e.IsSelected);
            if (_selectAll != allSelected)
            {
                // The field is written directly rather than through the setter, so this sync never
                // calls UpdateAllSelection. The flag covers any write-back to the setter during
                // the notification.
                _updatingSelection = true;
                _selectAll = allSelected;
                OnPropertyChanged(nameof(SelectAll));
                _updatingSelection = false;
            }
        }
    }
}
