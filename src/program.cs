using System;
using System.Windows;
using Velopack;

namespace ClubManager
{
    static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Inicializa Velopack ANTES de cualquier otra cosa.
            // Gestiona instalación, desinstalación y primer arranque.
            VelopackApp.Build().Run();

            // The app is created only after Velopack, which may exit the process during install
            // hooks.
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
