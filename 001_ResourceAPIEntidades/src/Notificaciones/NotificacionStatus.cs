namespace ResourceAPI.Entidades.Notificaciones
{
    //Status
    public enum NotificacionStatus { Pendiente, EnProceso, Procesado, Error, NoVisto, Visto, Acuso }
}
