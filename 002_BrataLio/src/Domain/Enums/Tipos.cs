// Archivo nuevo (faltaba): los ids que MenuPage manda a InicioPage.NavigateFromMenu; mismos valores
// que ViewModel.MenuTipoElemento.
using BrataLio.ViewModel;

namespace BrataLio.Domain.Enums
{
    public enum Tipos
    {
        Bienvenido = MenuTipoElemento.Bienvenido,
        Cuestionario = MenuTipoElemento.Cuestionario,
        Recoger = MenuTipoElemento.Recoger,
        RegistrarExternos = MenuTipoElemento.Enrolamiento,
        Entregar = MenuTipoElemento.Entregar,
        MisDatos = MenuTipoElemento.MisDatos,
        Historial = MenuTipoElemento.HistorialEntrada,
        SalidaGrupo = MenuTipoElemento.Salida,
        AsistenciaAlumnos = MenuTipoElemento.Asistencia,
        Recibir = MenuTipoElemento.Recibir,
        Cuentas = MenuTipoElemento.Cuentas,
        Configuracion = MenuTipoElemento.Configuracion,
        // Sin equivalente en MenuTipoElemento: valores que el menú no manda.
        Privacidad = 100,
        Ayuda = 101
    }
}
