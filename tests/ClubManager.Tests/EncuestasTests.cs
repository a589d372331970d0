/*
 * Tests the survey designer's in-memory editing and, on the shared test database, the cascade when
 * a survey is deleted. The designer tests build EncuestaEditViewModel on a new unsaved survey.
 * They add questions through the type picker and the add command. The database test saves a survey
 * with a question, an option and a completed response, then deletes it.
 */
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The survey designer on a new survey and the result figures. Loading, saving, the list and
    /// the export use `new ClubDbContext()` (DPAPI) and dialogs; the delete's cascade is checked
    /// below on the database.
    /// </summary>
    public class EncuestaDesignerTests
    {
        private static EncuestaEditViewModel Nueva() => new(new Temporada { Id = 1, Nombre = "T" }, new Encuesta());

        private static void Añadir(EncuestaEditViewModel vm, TipoPregunta tipo)
        {
            // Adding a question reads its type from NuevoTipoSeleccionado, so that is set first;
            // Single fails the test unless the type is offered exactly once.
            vm.NuevoTipoSeleccionado = vm.TiposPregunta.Single(t => t.Value == tipo);
            vm.AñadirPreguntaCommand.Execute(null);
        }

        [Fact]
        public void Design_SiNoComesWithItsOptions_SingleChoiceTakesTrimmedOptions_TextTakesNone()
        {
            var vm = Nueva();
            Añadir(vm, TipoPregunta.SiNo);
            // A yes/no question gets the options Sí and No without any being added.
            Assert.Equal(new[] { "Sí", "No" }, vm.SelectedPregunta!.Opciones.Select(o => o.Texto));

            // The newly added question becomes SelectedPregunta, and a single-choice question
            // shows its options panel.
            Añadir(vm, TipoPregunta.OpcionUnica);
            Assert.True(vm.SelectedPregunta!.MuestraOpciones);
            // Option text is trimmed before it is stored, and the input box is cleared afterwards.
            vm.NuevaOpcionTexto = "  Rojo ";
            vm.AñadirOpcionCommand.Execute(null);
            Assert.Equal("Rojo", vm.SelectedPregunta.Opciones.Single().Texto);
            Assert.Equal("", vm.NuevaOpcionTexto);

            Añadir(vm, TipoPregunta.TextoCorto);
            // A short-text question takes no options, so the add-option command is disabled while
            // it is selected.
            Assert.False(vm.AñadirOpcionCommand.CanExecute(null));
            Assert.True(vm.SelectedPregunta!.MuestraTextoConfig);
            // Worked summary: three questions, none required, and 2 + 1 + 0 = 3 options in all.
            Assert.Equal("📋 3 preguntas · 0 obligatorias · 3 opciones totales", vm.ResumenPreguntas);
        }

        [Fact]
        public void Design_MovingAndDeletingQuestionsKeepsOrdenFromOne_CancelClosesWithFalse()
        {
            var vm = Nueva();
            Añadir(vm, TipoPregunta.TextoCorto);
            Añadir(vm, TipoPregunta.Escala);
            Añadir(vm, TipoPregunta.Fecha);
            // The Escala question, second of the three.
            var escala = vm.Preguntas[1];

            // Moving it up puts it first; deleting the new second question, the text one, leaves
            // Escala and Fecha numbered 1 and 2, so Orden is renumbered from one.
            vm.SubirPreguntaCommand.Execute(escala);
            Assert.Same(escala, vm.Preguntas[0]);
            vm.EliminarPreguntaCommand.Execute(vm.Preguntas[1]);
            Assert.Equal(new[] { 1, 2 }, vm.Preguntas.Select(p => p.Orden));
            Assert.Equal(new[] { TipoPregunta.Escala, TipoPregunta.Fecha }, vm.Preguntas.Select(p => p.TipoPregunta));

            bool? cerrado = null;
            // RequestClose carries the dialog result, and cancel sends false.
            vm.RequestClose += r => cerrado = r;
            vm.CancelarCommand.Execute(null);
            Assert.False(cerrado);
        }
    }

    [Collection("db")]
    public class EncuestaDatabaseTests
    {
        private readonly DatabaseFixture _db;

        public EncuestaDatabaseTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void Delete_RemovesTheSurveysQuestionsOptionsAndResponses()
        {
            using var ctx = _db.CreateContext();
            var temporada = new Temporada { Nombre = "Enc " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            // The response detail needs the question and option ids from the first save, so the
            // response is saved in a second step.
            var pregunta = new EncuestaPregunta { Texto = "¿Vienes?", TipoPregunta = TipoPregunta.SiNo, Orden = 1 };
            pregunta.Opciones.Add(new EncuestaOpcion { Texto = "Sí", Orden = 1 });
            var encuesta = new Encuesta { TemporadaId = temporada.Id, Nombre = "Asistencia", ColorTema = "#2196F3" };
            encuesta.Preguntas.Add(pregunta);
            ctx.Encuestas.Add(encuesta);
            ctx.SaveChanges();
            var respuesta = new EncuestaRespuesta { EncuestaId = encuesta.Id, Completada = true };
            respuesta.Detalles.Add(new EncuestaRespuestaDetalle { PreguntaId = pregunta.Id, OpcionId = pregunta.Opciones.First().Id });
            ctx.EncuestaRespuestas.Add(respuesta);
            ctx.SaveChanges();

            // Only the survey is removed; the checks in a fresh context expect its questions,
            // options, responses and response details to be gone with it.
            ctx.Encuestas.Remove(encuesta);
            ctx.SaveChanges();

            using var lectura = _db.CreateContext();
            Assert.False(lectura.EncuestaPreguntas.Any(p => p.Id == pregunta.Id));
            Assert.False(lectura.EncuestaOpciones.Any(o => o.PreguntaId == pregunta.Id));
            Assert.False(lectura.EncuestaRespuestas.Any(r => r.EncuestaId == encuesta.Id));
            Assert.False(lectura.EncuestaRespuestaDetalles.Any(d => d.PreguntaId == pregunta.Id));
        }
    }
}
