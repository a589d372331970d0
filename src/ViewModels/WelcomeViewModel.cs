/*
 * Supplies the welcome screen with the club name, a season caption and an optional shield image,
 * all read from the stored configuration. The constructor loads the configuration at once through
 * its own service instance, and RefreshConfiguration repeats that load. Setting RutaEscudo keeps
 * HasCustomShield in step and tells bindings that EscudoImage must be rebuilt, and EscudoImage
 * decodes the shield from the path text each time it is read. When no configuration comes back or
 * reading it throws, the properties fall back to the same values the fields start with.
 */
using System;
using System.Windows.Media.Imaging;
using ClubManager.Services;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class WelcomeViewModel : BaseViewModel
    {
        private readonly IConfiguracionService _configuracionService;
        private Configuracion _configuracion;
        /// <summary>
        /// These start values match the fallbacks in LoadConfiguration, so bindings show them
        /// before any configuration is read.
        /// </summary>
        private string _nombreClub = "ClubManager";
        private string _temporadaActual = "Sistema de Gestión";
        private string _rutaEscudo = "";
        private bool _hasCustomShield;

        public WelcomeViewModel()
        {
            _configuracionService = new ConfiguracionService();
            LoadConfiguration();
        }

        public string NombreClub
        {
            get => _nombreClub;
            set => SetProperty(ref _nombreClub, value);
        }

        public string TemporadaActual
        {
            get => _temporadaActual;
            set => SetProperty(ref _temporadaActual, value);
        }

        public string RutaEscudo
        {
            get => _rutaEscudo;
            set 
            {
                // The follow-up updates run only when SetProperty reports a change, so assigning
                // the same path again raises nothing for HasCustomShield or EscudoImage.
                if (SetProperty(ref _rutaEscudo, value))
                {
                    // Actualizar HasCustomShield cuando cambie la ruta
                    HasCustomShield = !string.IsNullOrEmpty(value);
                    OnPropertyChanged(nameof(EscudoImage));
                }
            }
        }

        public BitmapImage EscudoImage
        {
            get
            {
                // Only data URI text is decoded; a plain file path or an empty value yields null,
                // so no image is shown.
                if (string.IsNullOrEmpty(RutaEscudo) || !RutaEscudo.StartsWith("data:"))
                {
                    return null;
                }

                try
                {
                    // Takes everything after the first comma, so "data:image/png;base64,iVBOR"
                    // gives "iVBOR"; with no comma IndexOf returns -1, the whole string is passed
                    // on, and the colon makes decoding throw into the catch.
                    var base64 = RutaEscudo.Substring(RutaEscudo.IndexOf(",") + 1);
                    var bytes = System.Convert.FromBase64String(base64);

                    using (var stream = new System.IO.MemoryStream(bytes))
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = stream;
                        // OnLoad reads all pixels during EndInit, which is needed because the
                        // stream is disposed when the using block ends; Freeze then makes the
                        // image read-only and usable from other threads.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        image.Freeze();
                        return image;
                    }
                }
                catch
                {
                    // Bad base64 or undecodable image data gives null instead of an exception
                    // during binding.
                    return null;
                }
            }
        }

        public bool HasCustomShield
        {
            get => _hasCustomShield;
            set => SetProperty(ref _hasCustomShield, value);
        }

        private void LoadConfiguration()
        {
            try
            {
                _configuracion = _configuracionService.GetConfiguracion();
                
                // With a configuration, TemporadaActual is not touched and keeps its current
                // value, and an empty stored club name falls back to the default.
                if (_configuracion != null)
                {
                    // Cargar nombre del club
                    NombreClub = !string.IsNullOrEmpty(_configuracion.NombreClub) 
                        ? _configuracion.NombreClub 
                        : "ClubManager";

                    // Cargar ruta del escudo
                    RutaEscudo = !string.IsNullOrEmpty(_configuracion.RutaEscudo) 
                        ? _configuracion.RutaEscudo 
                        : "";

                    // Determinar si tiene escudo personalizado
                    HasCustomShield = !string.IsNullOrEmpty(RutaEscudo);
                }
                else
                {
                    // Valores por defecto si no hay configuración
                    NombreClub = "ClubManager";
                    TemporadaActual = "Sistema de Gestión";
                    RutaEscudo = "";
                    HasCustomShield = false;
                }
            }
            catch (Exception)
            {
                // Valores por defecto en caso de error
                NombreClub = "ClubManager";
                TemporadaActual = "Sistema de Gestión";
                RutaEscudo = "";
                HasCustomShield = false;
            }
        }

        public void RefreshConfiguration()
        {
            // Rereads the configuration through the same service and reapplies the values,
            // including the fallbacks on failure.
            LoadConfiguration();
        }
    }
}
