namespace ResourceAPI.Entidades.RedSocial
{
    /// <summary>
    /// Tipo de adjunto
    /// </summary>
    public enum eTipoAdjunto { Calendario, Actividad, Comprobante, Retroalimentacion  }
}
