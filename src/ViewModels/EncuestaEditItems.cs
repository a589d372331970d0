/*
 * Helper types for the survey editor. Two small item classes pair display text with an enum value
 * for combo boxes. PreguntaEditable wraps one EncuestaPregunta, and its setters write straight
 * into that entity and then raise change notifications. Changing the question type also re-raises
 * the derived flags, so the view switches between the options, scale and text settings panels.
 */
using System.Collections.ObjectModel;
using System.Windows;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using Velopack;
using Color = System.Windows.Media.Color;

namespace ClubManager.ViewModels
{
    // ===== CLASES HELPER PARA COMBOBOX =====
    public class TipoPreguntaItem
    {
        public string Texto { get; set; } = "";
        public string Icono { get; set; } = "";
        public TipoPregunta Value { get; set; }
        /// <summary>
        /// A combo box with no item template shows this, the icon then the text separated by a
        /// space.
        /// </summary>
        public override string ToString() => $"{Icono} {Texto}";
    }

    public class EstadoEncuestaItem
    {
        public string Texto { get; set; } = "";
        public EstadoEncuesta Value { get; set; }
    }

    // ===== VIEWMODEL AUXILIAR PARA EDITAR PREGUNTAS =====
    public class PreguntaEditable : BaseViewModel
    {
        /// <summary>
        /// The wrapped entity. Every setter writes through to it at once, so there is no separate
        /// commit step and the caller persists this same object.
        /// </summary>
        public EncuestaPregunta Pregunta { get; }

        public PreguntaEditable(EncuestaPregunta pregunta)
        {
            Pregunta = pregunta;
            // A null option list gives an empty collection. The collection holds the same option
            // objects, but adding or removing items here does not change pregunta.Opciones.
            Opciones = new ObservableCollection<EncuestaOpcion>(pregunta.Opciones ?? new System.Collections.Generic.List<EncuestaOpcion>());
        }

        public string Texto { get => Pregunta.Texto; set { Pregunta.Texto = value; OnPropertyChanged(nameof(Texto)); } }
        public string Descripcion { get => Pregunta.Descripcion; set { Pregunta.Descripcion = value; OnPropertyChanged(nameof(Descripcion)); } }
        public TipoPregunta TipoPregunta
        {
            get => Pregunta.TipoPregunta;
            // The five extra names are computed from TipoPregunta and have no notifications of
            // their own, so they are raised here after each type change.
            set
            {
                Pregunta.TipoPregunta = value;
                OnPropertyChanged(nameof(TipoPregunta));
                OnPropertyChanged(nameof(MuestraOpciones));
                OnPropertyChanged(nameof(MuestraEscala));
                OnPropertyChanged(nameof(MuestraTextoConfig));
                OnPropertyChanged(nameof(IconoTipo));
                OnPropertyChanged(nameof(TipoTexto));
            }
        }
        public bool Obligatoria { get => Pregunta.Obligatoria; set { Pregunta.Obligatoria = value; OnPropertyChanged(nameof(Obligatoria)); } }
        public int Orden { get => Pregunta.Orden; set { Pregunta.Orden = value; OnPropertyChanged(nameof(Orden)); } }
        public string Placeholder { get => Pregunta.Placeholder; set { Pregunta.Placeholder = value; OnPropertyChanged(nameof(Placeholder)); } }
        public int ValorMinimo { get => Pregunta.ValorMinimo; set { Pregunta.ValorMinimo = value; OnPropertyChanged(nameof(ValorMinimo)); } }
        public int ValorMaximo { get => Pregunta.ValorMaximo; set { Pregunta.ValorMaximo = value; OnPropertyChanged(nameof(ValorMaximo)); } }
        public string EtiquetaMinima { get => Pregunta.EtiquetaMinima; set { Pregunta.EtiquetaMinima = value; OnPropertyChanged(nameof(EtiquetaMinima)); } }
        public string EtiquetaMaxima { get => Pregunta.EtiquetaMaxima; set { Pregunta.EtiquetaMaxima = value; OnPropertyChanged(nameof(EtiquetaMaxima)); } }
        public int? MaxCaracteres { get => Pregunta.MaxCaracteres; set { Pregunta.MaxCaracteres = value; OnPropertyChanged(nameof(MaxCaracteres)); } }

        public ObservableCollection<EncuestaOpcion> Opciones { get; }

        // Propiedades de UI calculadas
        public bool MuestraOpciones => TipoPregunta == TipoPregunta.OpcionUnica || TipoPregunta == TipoPregunta.OpcionMultiple || TipoPregunta == TipoPregunta.Desplegable;
        public bool MuestraEscala => TipoPregunta == TipoPregunta.Escala || TipoPregunta == TipoPregunta.Valoracion || TipoPregunta == TipoPregunta.Numero;
        public bool MuestraTextoConfig => TipoPregunta == TipoPregunta.TextoCorto || TipoPregunta == TipoPregunta.TextoLargo;

        /// <summary>
        /// Both read from the entity. They are refreshed through the TipoPregunta setter.
        /// </summary>
        public string IconoTipo => Pregunta.IconoTipo;
        public string TipoTexto => Pregunta.TipoTexto;
    }
}
